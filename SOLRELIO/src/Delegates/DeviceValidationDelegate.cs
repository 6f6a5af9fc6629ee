using System;
using SOLRELIO.Device;

namespace SOLRELIO.Delegates
{
    /// <summary>
    /// Validation Delegate declaration
    /// </summary>
    /// <returns>Device Validation Result</returns>
    public delegate DeviceValidationResult DeviceValidationDelegate();
}
