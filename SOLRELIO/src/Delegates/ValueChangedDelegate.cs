using SOLRELIO.Data;

namespace SOLRELIO.Delegates
{
    /// <summary>
    /// ValueChangedDelegate is fired when the variables value is changed.
    /// </summary>
    public delegate void ValueChangedDelegate(object sender, ValueChangedEventArgs args);
}
