/*
 * Re-raises device subscription events on the thread that constructed this object. The constructor
 * hooks the subscription's event, and each incoming event is passed through a Button's Dispatcher
 * to the handlers attached to DeviceSubscriptionEvent.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using SOLRELIO.Util;
using SOLRELIO.Client;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Converts callbacks from Non GUI threads to GUI threads
    /// </summary>
    public class UIDispatcher
    {
        private Button btn;
       
        private IDeviceDataSubscription _Subscription;
        private DeviceSubscriptionEventDelegate _DeviceSubscriptionEvent;
        public event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent
        {
            add
            {
                _DeviceSubscriptionEvent += value;
            }
            remove
            {
                _DeviceSubscriptionEvent -= value;
            }
        }

        public UIDispatcher(IDeviceDataSubscription subscription)
        {
           
            _Subscription = subscription;
            _Subscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(_Subscription_DeviceSubscriptionEvent);
            // The Button is kept only for its Dispatcher, which is bound to the constructing
            // thread, so construct this on the UI thread.
            btn = new Button();

            // It does require a Dispatcher since we may be using multithreads.
        }

       
        private void _Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // The local copy avoids a null call if the last handler is removed between the check
            // and the invoke.
            DeviceSubscriptionEventDelegate handler = _DeviceSubscriptionEvent;
            if (handler == null)
                return;

            // Invoke is synchronous, so the event's thread blocks until every handler finishes on
            // the UI thread.
            btn.Dispatcher.Invoke(handler, sender, eventArgs);
        }

    }

}
