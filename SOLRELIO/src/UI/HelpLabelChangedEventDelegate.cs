namespace SOLRELIO.UI
{
    /// <summary>
    /// This is the HelpLabelChanged event delegate.
    /// </summary>
    /// <param name="text">The label text</param>
    public delegate void HelpLabelChangedDelegate(string text);
}
