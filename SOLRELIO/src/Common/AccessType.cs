using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// To Restricts the data access for the item having the AccessType as Read only.
    /// The value ReadWrite is allowed to both read and write with respect te data.
    /// </summary>
    [Flags()]
    public enum AccessType
    {
        Read = 0,
        Write,
        ReadWrite
    };
}
