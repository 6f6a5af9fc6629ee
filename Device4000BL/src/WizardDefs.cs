/*
 * Holds string constants for the names the device methods use, grouped into method pages, message
 * resource ids, device items and page layout bindings. Each page, item and binding constant holds
 * its own identifier as its value, while the label ids follow the lower-case resource key
 * spelling.
 */
namespace Device4000BL
{
    /// <summary>
    /// Names the device methods use: method pages, labels, items and widget bindings.
    /// </summary>
    public static class WizardDefs
    {
        /// <summary>
        /// Method page names.
        /// </summary>
        public static class MethodPage
        {
            /// <summary>
            /// These values match the literal page names LeaveFixedCurrentMode passes to
            /// AddMethodPage, so changing one here without changing those literals would make the
            /// two disagree.
            /// </summary>
            public const string MethodCancelledPage = "MethodCancelledPage";
            public const string MethodCompletePage = "MethodCompletePage";
            public const string ErrorPage = "ErrorPage";
            public const string ErrorPageLeave = "ErrorPageLeave";
            public const string ErrorPageLowHigh = "ErrorPageLowHigh";
            public const string AbortLastReturnErrorPage = "AbortLastReturnErrorPage";
            public const string AbortLeaveErrorPage = "AbortLeaveErrorPage";
            public const string ReturnToNormalAbortPage = "ReturnToNormalAbortPage";
            public const string LeaveFixedCurrentLoopPage = "LeaveFixedCurrentLoopPage";
            public const string LoopSimulationSelectionPage = "LoopSimulationSelectionPage";
            public const string FieldDeviceOutputResultPage = "FieldDeviceOutputResultPage";
            public const string SetCurrentPressureAsLRVSuccessPage = "SetCurrentPressureAsLRVSuccessPage";
            public const string SetCurrentPressureAsURVSuccessPage = "SetCurrentPressureAsURVSuccessPage";
            public const string SetMountingPostionCorrectionSuccessPage = "SetMountingPostionCorrectionSuccessPage";
            public const string ResetMountingPostionCorrectionSuccessPage = "ResetMountingPostionCorrectionSuccessPage";
            public const string ResetConfigurationSuccessPage = "ResetConfigurationSuccessPage";
            /// <summary>
            /// Pending tank table operation (FreeTankTableHelper.FreeTankTableMethodName).
            /// </summary>
            public const string ReadMethod = "ReadMethod";
        }

        /// <summary>
        /// Resource ids of the messages.
        /// </summary>
        public static class Labels
        {
            /// <summary>
            /// Keys for a resource lookup, in the same form as the keys LeaveFixedCurrentMode
            /// passes to ResourceProvider.GetString; the exact spelling, including letter case, is
            /// what the lookup matches.
            /// </summary>
            public const string EmptyValueNotAllowedLabel = "empty_value_not_allowed_label";
            public const string ResCharacterDoesNotMatchInputMask = "res_CharacterDoesNotMatchInputMask";
            public const string ResEnteredvalueExceeds = "res_Enteredvalueexceeds";
        }

        /// <summary>
        /// Device variables the methods read or write.
        /// </summary>
        public static class ReadItem
        {
            /// <summary>
            /// Names of device variables, used as item names in read and write collections.
            /// </summary>
            public const string SetPvLowerRangeValue = "SetPvLowerRangeValue";
            public const string SetPvUpperRangeValue = "SetPvUpperRangeValue";
            public const string SetCancelMountingPosition = "SetCancelMountingPosition";
        }

        /// <summary>
        /// Item and control names of the method page layouts.
        /// </summary>
        public static class WidgetBinding
        {
            /// <summary>
            /// Names looked up in the method page layouts, like the control names passed to
            /// Controller.GetControl.
            /// </summary>
            public const string Continue = "Continue";
            public const string WarningMessage = "WarningMessage";
        }
    }
}
