namespace SOLRELIO.UI
{
    /// <summary>
    /// This is the HelpTextChanged event delegate.
    /// </summary>
    public delegate void HelpTextChangedDelegate(string text);
}
