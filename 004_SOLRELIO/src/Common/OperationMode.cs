using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// specifies the mode of operation.
    /// A device can be either Online or Offline
    /// </summary>
    [Flags]
    public enum OperationMode
    {
        Offline = 0,
        Online
    }
}
