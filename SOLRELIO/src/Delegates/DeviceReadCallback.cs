using SOLRELIO.Client;

namespace SOLRELIO.Delegates
{
    /// <summary>
    /// Callback invoked when an asynchronous device read has completed.
    /// </summary>
    /// <param name="response">The read response.</param>
    public delegate void DeviceReadCallback(ReadResponse response);
}
