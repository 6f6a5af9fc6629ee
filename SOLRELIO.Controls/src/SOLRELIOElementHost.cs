/*
 * Hosts WPF content in Windows Forms and, on disposal, detaches the host's size-changed handler
 * from the hosted element.
 */
namespace SOLRELIO.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Forms.Integration;

    public class SOLRELIOElementHost : ElementHost
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FrameworkElement child = Child as FrameworkElement;
                if (child != null)
                {
                    // The delegate is built by method name and bound to this host, so it equals
                    // the subscribed handler.
                    SizeChangedEventHandler handler = (SizeChangedEventHandler)Delegate.CreateDelegate(typeof(SizeChangedEventHandler), this, "childFrameworkElement_SizeChanged");
                    child.SizeChanged -= handler;
                }
            }
            base.Dispose(disposing);
        }
    }
}
