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
        IntermediateInProgress = 7,
        AbortButtonEnabled = 8,

        // Names of the states acted on by MethodWidget.SetActionButtonState.
        UnselectFirst = Initial,
        Disable = InProgress,
        NormalProcessing = Intermediate,
        ProcessingComplete = MethodComplete,
        Cancel = CancelDisable,
        Finish = FinishInProgress,

        // Names the method pages use; in the pages "Finish" and "Done" name the forward button.
        Enable = UnselectFirst,
        Normal = UnselectFirst,
        NextEnabled = UnselectFirst,
        DoneEnabled = UnselectFirst,
        FinishButtonEnabled = UnselectFirst,
        CancelEnable = UnselectFirst,
        Disabled = Disable,
        Wait = Disable,
        NEXT = Disable,
        FinishDisable = Disable,
        FinishButtonDisabled = Disable,
        DoneDisabled = Disable,
        NextDownDisabled = Disable,
        BACK = NormalProcessing,
        PROCEED = CancelDisable,
        // ShowBusy and NextDisabled are set on the return-to-normal pages, whose Next must stay usable.
        ShowBusy = CancelDisable,
        NextDisabled = CancelDisable,
        Hide = None
    }
}
