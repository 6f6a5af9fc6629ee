namespace Device2000BL
{
    /// <summary>
    /// Names of the method pages, controls and items of the 2000 series that the method pages use.
    /// Item names are those of the 2000 package (FDA2000.xml).
    /// </summary>
    internal static class Device2000Common
    {
        #region Method pages
        public const string ReturnToMantRvpAbortPage = "ReturnToMantRvpAbortPage";
        public const string AdjustCurrentAppliedProcessValPage = "AdjustCurrentAppliedProcessValPage";
        public const string MethodCancelledPage = "MethodCancelledPage";
        public const string ErrorPage = "ErrorPage";
        public const string ErroPageReLoopPage = "ErroPageReLoopPage";
        #endregion

        #region Controls of the applied value pages
        /// <summary>
        /// Static text that shows the applied pressure and its unit
        /// </summary>
        public const string ApplidPresureValue = "ApplidPresureValue";
        /// <summary>
        /// Radio button: set the range value from the applied pressure
        /// </summary>
        public const string SetValuewItemName = "SetValue";
        /// <summary>
        /// Radio button: read the applied pressure again
        /// </summary>
        public const string iReadNewValueliteral = "ReadNewValue";
        #endregion

        #region Items
        public const string PRESSURE_UNITS = "PressureUnit";
        public const string PRESSURE_VALUE = "PrimaryVariable";
        public const string iSetPvLowerRangeValueIdentifier = "SetPvLowerRangeValue";
        public const string iSetPvUpperRangeValueIdentifier = "SetPvUpperRangeValue";
        public const string LoopCurrentModeIdentifier = "LoopCurrentMode";
        public const string iCaptionTransferFunction = "TransferFunction";
        public const string PVURValueIdentifier = "PVUpperRangeValue";
        public const string PVLRValueIdentifier = "PVLowerRangeValue";
        public const string PVDampingValueIdentifier = "PVDamping";
        public const string WriteProtectIdentifier = "WriteProtect";
        public const string DistributorValueIdentifier = "Distributor";
        #endregion
    }

    /// <summary>
    /// Values of the item TransferFunction (enumeration TransferFunction of FDA2000.xml)
    /// </summary>
    internal enum TransferFunctionValues
    {
        CylindricalTransferFunction = 1,
        ConeTransferFunction = 2,
        SphereTransferFunction = 3
    }
}
