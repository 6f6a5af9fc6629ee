/*
 * Runs one page of a wizard-style method flow, tying the page's configured data subscriptions and
 * widget mediators to the shared widget controller. Enter reads the page definition, creates and
 * subscribes each subscription, registers each mediator, and keeps both in lists. Leave
 * unsubscribes and unregisters them, and ReEnter subscribes and registers the same kept objects
 * again rather than creating new ones. OnNext and OnCancel just invoke their callbacks, and OnBack
 * clears the controller's hot items. Dispose disposes every kept subscription and mediator and
 * drops the references.
 */
#region Namespace
    using SOLRELIO.Client;
    using SOLRELIO.UI;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SOLRELIO.Util;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
#endregion

namespace SOLRELIO.Controls
{
    public class MethodPage : IMethodPage
    {
    #region Properties

        protected ILogger _Log;
        public IWizard Wizard { get; set; }
        /// <summary>
        /// Mediator code casts this to MethodWidgetController, so that concrete type is needed
        /// whenever the page defines mediators.
        /// </summary>
        public IWidgetController Controller { get; set; }
        /// <summary>
        /// Its Children are searched for one subscription collection and one mediator collection.
        /// </summary>
        public LayoutDefinition PageDefinition { get; set; }

    #endregion

    #region Constructor

        public MethodPage(ILogger logger)
        {
            _Log                    = logger;
            // Both lists exist from construction, so Leave and ReEnter can iterate them even when
            // Enter found nothing to add.
            _PageSubscriptions      = new List<IDeviceDataSubscription>();
            _PageMediators          = new List<IWidgetMediator>();
        }

    #endregion

    #region Fields, Delegates, Events

        /// <summary>
        /// Each Enter appends to these lists; they are emptied only by Dispose, which lets Leave
        /// and ReEnter act on the same objects.
        /// </summary>
        private List<IDeviceDataSubscription> _PageSubscriptions;
        private List<IWidgetMediator> _PageMediators;
        
    #endregion

    #region Methods

        public virtual void Enter()
        {
            // Subscriptions are set up before mediators.
            InitializeMethodPageSubscriptions();
            InitializeMethodPageMediators();
        }

        public virtual void Leave()
        {
            // Leave neither disposes nor clears the lists; keeping them is what lets ReEnter
            // restore the page.
            if (_PageSubscriptions == null)
            {
                _Log.Error("MethodPage :: Leave : PageSubscriptions is Null");
                return;
            }
            foreach (IDeviceDataSubscription subscription in _PageSubscriptions)
            {
                Controller.UnSubscribe(subscription);
            }

            foreach (IWidgetMediator mediator in _PageMediators)
            {
                ((MethodWidgetController)Controller).UnRegisterMediator(mediator);
            }
        }

        /// <summary>
        /// Reuses the instances kept by Enter, so the controller sees the same subscriptions and
        /// mediators it saw before Leave.
        /// </summary>
        public virtual void ReEnter()
        {
            foreach (IDeviceDataSubscription subscription in _PageSubscriptions)
            {
                Controller.Subscribe(subscription);
            }

            foreach (IWidgetMediator mediator in _PageMediators)
            {
                ((MethodWidgetController)Controller).RegisterMediator(mediator);
            }
        }

        public virtual void OnNext(LoadNextCallback callback)
        {
            // The base page lets the move happen at once; an override can decide when or whether
            // to call the callback.
            callback();
        }

        public virtual void OnBack()
        {
            // Going back discards all hot items, then any invalid ones the controller holds.
            Controller.ClearAllHotItems();
            Controller.ClearInvalidHotItems();
        }

        public virtual void OnCancel(LoadCancelCallback callback)
        {
            callback();
        }

        public virtual void OnFinish()
        {
        }

        public virtual void WidgetClosing()
        {
        }

        public virtual void GetFlow(GenericCallback callback)
        {
        }

        private void InitializeMethodPageMediators()
        {
            if (PageDefinition != null && PageDefinition.Children != null)
            {
                // Matches the exact type, so a subclass of WidgetMediatorsDefinition is not found;
                // only the first match is used.
                var collection = PageDefinition.Children.Where(M => M.GetType() == typeof(WidgetMediatorsDefinition)).FirstOrDefault();
                if (collection == null)
                    return;

                WidgetMediatorsDefinition collDefinition = collection as WidgetMediatorsDefinition;
                if (collDefinition == null || collDefinition.Children == null)
                    return;


                foreach (IConfigurationElement element in collDefinition.Children)
                {
                    // A direct cast: a null child passes through and is skipped by the test below.
                    WidgetMediatorDefinition mediatorDefinition = (WidgetMediatorDefinition)element;
                    if (mediatorDefinition != null)
                    {
                        // The controller builds and registers the mediator from its definition;
                        // the returned instance is kept for Leave, ReEnter and Dispose.
                        IWidgetMediator mediator = ((MethodWidgetController)Controller).RegisterMediator(mediatorDefinition,_Log);
                        _PageMediators.Add(mediator);
                    }
                }
            }
        }

        private void InitializeMethodPageSubscriptions()
        {
            if (PageDefinition == null)
            {
                _Log.Error("MethodPageLayout :: InitializeMethodPageSubscriptions : MethodPageDefinition is null");
                return;
            }

            if (PageDefinition.Children == null)
                return;

            // Exact type match again; a page with no subscription collection simply gets no
            // subscriptions.
            var collection = PageDefinition.Children.Where(C => C.GetType() == typeof(SubscriptionCollctionDefinition)).FirstOrDefault();

            if (collection != null)
            {
                SubscriptionCollctionDefinition collDefinition = collection as SubscriptionCollctionDefinition;
                if (collDefinition == null)
                {
                    _Log.Info(string.Format("MethodPageLayout :: InitializeMethodPageSubscriptions : Subscription is not available for {0} Method Page",
                                                PageDefinition.Name));
                    return;
                }

                foreach (IConfigurationElement element in collDefinition.Children)
                {
                    SubscriptionDefinition privateDefinition = (SubscriptionDefinition)element;
                    if (privateDefinition != null)
                    {
                        // Create, subscribe, then keep: each subscription is active before it is
                        // added to the list.
                        IDeviceDataSubscription subscription = Controller.CreateSubscription(privateDefinition);
                        Controller.Subscribe(subscription);
                        _PageSubscriptions.Add(subscription);
                    }
                }
            }
        }

    #endregion

    #region IDisposable Implementation

        /// <summary>
        /// Controlled clean-up
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // suppress finalization since Dispose was called
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clean-up; called by Dispose().
        /// </summary>
        /// <param name="disposable">if set to <c>true</c> resources will be cleaned.</param>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable == true)
            {
                if (_PageSubscriptions != null)
                {
                    // Kept subscriptions and mediators are disposed whether or not Leave ran.
                    foreach (IDeviceDataSubscription subscription in _PageSubscriptions)
                    {
                        if (subscription != null)
                        {
                            subscription.Dispose();
                        }
                    }

                    _PageSubscriptions.Clear();
                    _PageSubscriptions = null;
                }

                if (_PageMediators != null)
                {
                    foreach (IWidgetMediator med in _PageMediators)
                    {
                        if (med != null)
                        {
                            med.Dispose();
                        }
                    }

                    _PageMediators.Clear();
                    _PageMediators = null;
                }

                Wizard = null;
                Controller = null;
                PageDefinition = null;
            }
        }

    #endregion
    }
}
