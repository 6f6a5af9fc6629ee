/*
 * Signature of IClientDevice.ShowMethodOverlay, passing the method popup name to show.
 */
namespace SOLRELIO.Delegates
{
    public delegate void ShowMethodOverlayDelegate(string methodPopupName);
}
