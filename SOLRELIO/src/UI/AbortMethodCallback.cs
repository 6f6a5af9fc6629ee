namespace SOLRELIO.UI
{
    /// <summary>
    /// Delegate to be invoked when the widget wants to abort.
    /// </summary>
    /// <param name="result">A boolean to specify if the widget should abort.</param>
    public delegate void AbortMethodCallback(bool result);
}
