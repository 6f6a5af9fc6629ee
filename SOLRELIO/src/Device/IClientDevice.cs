using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Validators;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SOLRELIO.Device
{

    /// <summary>
    /// This interface is implemented by DeviceBase class.
    /// </summary>
    public interface IClientDevice : IDeviceBase, INotifyPropertyChanged, IDisposable
    {
        IControlFactory ControlFactory { get; }

        /// <summary>
        /// Maintains the list of conditions for this instance
        /// </summary>
        IConditionManager ConditionManager { get; }

        /// <summary>
        /// This Property is used to fetch the Device Name.
        /// Device Name is supplied from Device configuration file 
        /// (DPI device interface .xml file)
        /// </summary>
        string DeviceName { get; }

        UIConfiguration UIConfiguration { get; }

        /// <summary>
        /// Gets and sets the value for UserLevel.
        /// UserLevel is used to restrict the specific widgets
        /// and makes it available to the user.
        /// </summary>
        int UserLevel { get; set; }

        bool IsObserver();

        /// <summary>
        /// This interface provides the Logger object
        /// </summary>
        ILogger Logger { get; }

        /// <summary>
        /// Gets the collection of widgets that currently live in this instance of the device
        /// </summary>
        DeviceWidgetCollection WidgetCollection { get; }

        DeviceDefinition DeviceDefinition { get; }
 
        /// <summary>
        ///  gets/sets the collection of variables which needs to 
        ///  notified with its current device value .
        /// </summary> 
        Queue<IVariable> PublishChangeNotificationQueue { get; set; }

        /// <summary>
        /// Property of Device that holds value for Communication status .
        /// The value will be assigned with station id value in a multi station scenario. 
        /// </summary>
        int DeviceCommunicationStatus { get; set; }

        #region Overlay Methods
        /// <summary>
        /// Gets triggered to close the overlay.
        /// </summary>
        /// <param name="sender">Object that triggered the event.</param>
        void OnOverlayClosed(object sender);

        /// <summary>
        /// This method is used to request the Shell to launch a pop up widget.
        /// </summary>
        void LaunchPopup(string popupName);

        void LaunchMethod(string methodName);
        #endregion


        /// <summary>
        /// Method used to remove the widget from the device.
        /// </summary>
        /// <param name="widget"></param>
        void RemoveWidget(IWidgetController widget);

        /// <summary>
        /// Method used to get the widget with the specified name from the device.
        /// </summary>
        /// <param name="name">The name of the widget</param>
        /// <returns>The widget</returns>
        IWidgetController GetWidget(string name);

        /// <summary>
        /// Method used to add a widget to the device.
        /// </summary>
        /// <param name="widget"></param>
        void AddWidget(IWidgetController widget);


        /// <summary>
        /// This interface method creates a  data item, based on the configured 
        /// data item format.
        /// </summary>
        /// <param name="dataItemName"></param>
        /// <returns>New Data Item object</returns>
        IDataItem CreateBindableDataItem(string dataItemName);
        /// <summary>
        /// Returns the validator with the specified name.
        /// </summary>
        /// <returns>The validator</returns>
        IValidator GetValidator(string name);
        
        /// <summary>
        /// Removes all widgets registered in the device. This method relies on widgets 
        /// being notified, so that they can dispose themselves properly.
        /// </summary>
        void RemoveAllWidgets();

        void Stop();
              
        /// <summary>
        /// This method validates all associated validators before permitting device 
        /// items to be written.
        /// </summary>
        /// <returns></returns>
        bool ValidateBeforeWrite();

        /// <summary>
        /// This method checks if Validators are properly initialized.
        /// </summary>
        /// <returns></returns>
        bool IsValidatorInitialized();

        /// <summary>
        /// This method finds the Variable with the specified name and returns a pointer to it.
        /// If the Variable is not existing, it'll be created.        
        /// </summary>
        /// <param name="name">The name of the Variable</param>
        /// <returns>Variable that has been found or created.</returns>
        IVariable GetOrCreateVariable(string name);

        /// <summary>
        /// Adds a variable to the Instanced variable name.
        /// </summary>
        /// <param name="variable"></param>
        void AddVariable(IVariable variable);

        IVariable GetVariable(string name);

        bool HasVariable(string name);

        /// <summary>
        /// This interface method initializes DeviceBase.
        /// </summary>
        /// <returns>True, if the initializing procedure is successful.</returns>
        new bool Initialize();

        /// <summary>
        /// This interface method refreshes all the widgets in the device by setting them
        /// to be dirty. They will be notified.
        /// </summary>
        void RefreshWidgets();

        /// <summary>
        /// This interface method refreshes the formatted values by expiring caches 
        /// and notifying variables that may rely on the currently expired data.
        /// </summary>
        void RefreshFormattedValue();

        /// <summary>
        /// This method inserts the ConfigChangeManager into the device.
        /// </summary>
        /// <param name="changeManager">The change manager</param>
        /// <returns>true, if the ConfigChangeManager has been inserted, false otherwise.</returns>
        bool InitializeConfigChangeManager(IConfigChangeManager changeManager);
        IDeviceDataSubscription GetSubscription(string name);

        /// <summary>
        /// creates a instance of IDeviceDataSubscription with the session Id and name passed as arguments
        /// </summary>
        /// <param name="name"> Name of the Subscription </param>
        /// <param name="SessionID"> Orchestration SessionID </param>
        /// <returns>IDeviceDataSubscription</returns>
        IDeviceDataSubscription CreateSubscription(string name, string SessionID);

        void AddSubscription(IDeviceDataSubscription subscription);
        void RemoveSubscription(IDeviceDataSubscription subscription);
        void RemoveSubscription(string subscriptionId);

        void PauseSubscription(IDeviceDataSubscription subscription);
        void PauseSubscription(string subscriptionId);
        void RemoveAllSubscription();
        void PauseAllSubscription();
        void ResumeAllSubscription();

        /// <summary>
        /// This interface method is used to determine, if a condition is valid.
        /// </summary>
        /// <param name="name">The name of the condition</param>
        /// <returns>true, if the condition is valid, false. otherwise</returns>
        bool IsConditionValid(string name);

        /// <summary>
        /// Used to perform UI specific tasks by showing dialogs.
        /// </summary>
        MessageBoxResult ShowUserDialog(string msgContent, string title, MessageButtons msgBoxBtn, MessageType msgType, MessageDefault defaultBtn, bool localizedString = false);
        
        /// <summary>
        /// Used to get the textual label of a Data item
        /// </summary>
        string GetLabelForItem(string itemName);
        #region Events
        /// <summary>
        /// This method raises an OnlineStateChangedEvent event
        /// </summary>
        event OnlineStateChangeEventDelegate OnlineStateChangedEvent;

        /// <summary>
        /// This method is used to request the Shell to launch a overlay widget.
        /// </summary>
        event ShowOverlayDelegate ShowOverlay;

        event ShowMethodOverlayDelegate ShowMethodOverlay;

        #endregion      
        /// <summary>
        /// This method is used to refresh device features that are configured in DIS.
        /// </summary>
        /// <param name="features"></param>
        void RefreshFeatures(List<string> features);

        /// <summary>
        /// This method is used to refresh device formatters that are configured in DIS.
        /// </summary>
        /// <param name="formatters"></param>
        void RefreshFormatters(List<string> formatters);

        /// <summary>
        /// Passes the audit trail counter data containing variable events to client
        /// for logging into store
        /// </summary>
        /// <param name="auditTrailCollection">The list of audit trail collection</param>
        void LogAuditTrailVaraibleEvents(List<VariableAuditTrailData> auditTrailCollection);
    }
}
