using SOLRELIO.Client;

namespace SOLRELIO.Delegates
{
    /// <summary>
    /// Callback invoked when an asynchronous device write has completed.
    /// </summary>
    /// <param name="response">The write response.</param>
    public delegate void DeviceWriteCallback(WriteResponse response);
}
