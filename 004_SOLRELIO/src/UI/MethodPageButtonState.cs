namespace SOLRELIO.UI
{
    /// <summary>
    /// States of the action buttons on a wizard method page.
    /// </summary>
    public enum MethodPageButtonState
    {
        None = 0,
        Initial = 1,
        InProgress = 2,
        Intermediate = 3,
        MethodComplete = 4,
        CancelDisable = 5,
        FinishInProgress = 6,
        IntermediateInProgress = 7
    }
}
