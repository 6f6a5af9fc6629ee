/*
 * Parameterless signature of the IFormatter.OnInitialized event.
 */
namespace SOLRELIO.Delegates
{
    public delegate void FormatterInitializedDelegate();

}
