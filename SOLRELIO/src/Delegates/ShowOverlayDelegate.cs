/*
 * Signature of IClientDevice.ShowOverlay, passing the name of the popup to show.
 */
namespace SOLRELIO.Delegates
{
    public delegate void ShowOverlayDelegate(string popupName);
}
