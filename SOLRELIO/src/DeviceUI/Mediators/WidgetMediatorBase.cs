using System;
using System.Windows;

using SOLRELIO.Client;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Localization;

namespace SOLRELIO.DeviceUI.Mediators
{
    public class WidgetMediatorBase
    {
        #region Protected Memebers
        
        // Widget controller passed in widget creation
        protected string _Name;

        protected IWidgetController _WidgetController;

        protected ILogger _Log;

        protected IClientDevice _Device;

        protected IResourceProvider _ResourceProvider;
        #endregion
        #region Public Methods

        public string Name { get { return _Name; } }

        protected string _SessionID = String.Empty;

        public WidgetMediatorBase(string name, IWidgetController deviceWidget, ILogger logger)
        {
            _Log = logger;
            _Name = name;
            _WidgetController = deviceWidget;
            if (_WidgetController != null)
            {
                _SessionID = _WidgetController.SessionID;
                _Device = deviceWidget.Device;

                if (_Device != null)
                {
                    _ResourceProvider = _Device.ResourceProvider;
                }
            }
        }

        public virtual void Initialize()
        {

        }
        /// <summary>
        /// AfterSUbscribe calls the AfterSubscribe method for all the mediator for client query Responses i.e. after the Event is raised.
        /// Same behavior in case of AfterReadItems method also.
        /// Mediators DO NOT overide this method as it is not required in case of Mediators of any Widgets, At this time, and has been added 
        /// just for audit purposes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public virtual void AfterSubscribe(Object sender, SubscriptionEvent eventArgs)
        {
        }

        /// <summary>
        /// AfterReadItems method is invoked once the client device is done processing the ReadResponse messages from the Controller.
        /// BeforeReadItems method calls the BeforeReadItems method for all the mediator before the client device will process the Write request
        /// It uses the ItemsDictionary within the diction to fetch values and change it, if required, to enable the widget to handle proper values
        /// for manipulating and processing any user inputs that may be required in the form of buttons, etc., depending upon the type of widget being created.
        /// </summary>
        /// <param name="itemsToReadCollection"></param>
        public virtual void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
        }

        
        /// <summary>
        /// BeforeAfterWriteItems calls the BeforeWriteItems method for all the mediators for user inputs inputs and based on the values shown 
        /// to the user. BeforeWriteItems method are invoked after the request values are parsed and client device creates a Response containing
        /// the parsed request parameters along with the query Type.
        /// The Mediators overide this method if they need to change/update the given value, if required, to ensure widget amangement of the 
        /// response and that ot the Controller's are syncronised.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public virtual void BeforeWriteItems(Object source, WriteItemsEventArgs eventArgs)
        {
        }

        
        /// <summary>
        /// AfterWriteItems calls the AftereWriteItems method for all the mediators for user inputs processed by the device and the User interfaces
        /// require refreshing, if called for based on the query values and returned Responses.
        /// The Mediators overide this method if they need to update any UI components for displaying dialogs or responses or any other manner of
        /// user interface, if requird.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public virtual void AfterWriteItems(Object source, ResultItemsEventArgs eventArgs)
        {
        }

        /// <summary>
        /// AfterReadItems method is invoked once the client device is done processing the ReadResponse messages from the Controller.
        /// AfterReadItems method calls the AfterReadItems method for all the mediator after the client device completes processing the Read requests
        /// The mediators overide this method if they need to take any user Interface updation tasks, if required.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        /// 
        public virtual void AfterReadItems(Object source, ResultValueItemsEventArgs eventArgs)
        {
        }

        /// <summary>
        /// UserValueChanged calls the OnUserValueChanged method for all the mediators for user inputs inputs and based on the values shown to the user.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public virtual void UserValueChanged(Object sender, DataItemEventArgs eventArgs)
        {
        }

        /// <summary>
        /// DeviceValueChanged calls the OnDeviceValueChanged method for all the mediators for user inputs inputs and so changed by the device for change in a state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public virtual void DeviceValueChanged(Object sender, DataItemEventArgs eventArgs)
        {
        }
        /// <summary>
        /// OnUserSelection calls the OnUserSelection method for all the mediators whose widgets create User Select Buttons within the content region.
        /// </summary>
        /// <param name="dataItem"></param>
        public virtual void OnUserSelect(Object sender, EventArgs eventArgs, IDataItem dataItem)
        {
        }

        /// <summary>
        /// To be called from derived class for registering required ADD and remove FieldChange*Event and EnumChange*Event variables
        /// </summary>
        public virtual void InitializeSubscription()
        {


        } 
        #endregion

        public virtual void BeforeCloseWidget()
        {

        }

        public virtual void OnWidgetActivate()
        {

        }

        public virtual void OnWidgetDeactivate()
        {

        }
        #region IDispose

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Virtual method to define the forced disposable of all the item from the calling class 
        /// </summary>
        /// <param name="disposable"></param>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                _Device = null;
                _ResourceProvider = null;
                _WidgetController = null;
            }
        }

        #endregion
    }
}
