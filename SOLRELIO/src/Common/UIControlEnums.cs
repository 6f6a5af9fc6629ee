namespace SOLRELIO.Common
{
    /// <summary>
    /// Where a control docks in its layout.
    /// </summary>
    public enum DockEnum
    {
        None
    }

    /// <summary>
    /// Where a variable's value is kept: in the device or in the application.
    /// </summary>
    public enum VariableSourceEnum
    {
        Device,
        Application
    }

    /// <summary>
    /// Whether a variable's definition is fixed or changes with the device.
    /// </summary>
    public enum StorageTypeEnum
    {
        Static
    }
}
