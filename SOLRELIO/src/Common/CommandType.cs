using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Specifies the CommandType
    /// </summary>
    [Flags()]
    public enum CommandType
    {
        Read = 0,
        Write
    }
}
