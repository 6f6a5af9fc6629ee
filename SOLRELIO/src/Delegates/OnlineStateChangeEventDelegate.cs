/*
 * Signature of IClientDevice.OnlineStateChangedEvent, passing the online state as a bool.
 */
namespace SOLRELIO.Delegates
{
    public delegate void OnlineStateChangeEventDelegate(bool state);
}
