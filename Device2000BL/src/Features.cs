/*
 * Two feature classes each cache one device variable as a string and answer named feature queries
 * by comparing it with a fixed code. Read asks the device for the variable once, asynchronously.
 * Its callback stores the value if one came back, marks the feature initialized and raises the
 * initialization notification. On client devices it then subscribes to later value changes so the
 * cached string keeps up. IsFeatureEnabled only compares against that cached string, so until a
 * value arrives it is null and every query returns false.
 */
using SOLRELIO.Feature;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Client;
using SOLRELIO.Formatters;

namespace Device2000BL
{
    /// <summary>
    /// Maps the "SensorType" variable to nine feature names, IsSensorType1 through IsSensorType9,
    /// each true only when the value's string form equals its own digit.
    /// </summary>
    public class IsZendazoTypeCode : FeatureBase
    {
        #region Members

        /// <summary>
        /// Stays null until a non-null value is read or reported; a later null value leaves the
        /// previous string in place.
        /// </summary>
        private string _SensorTypeValue;
        #endregion

        #region Constructors
        public IsZendazoTypeCode(string name,string value,IDeviceBase device,ILogger log):base(name,device,log)
        {
        }
        #endregion

        #region Methods
        public override void Read()
        {
            // Without a device nothing is read, so the feature is never marked initialized or
            // announced.
            if (_Device == null)
                return;
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("SensorType"));

            _Device.ReadAsync(new OperationContext(), itemsToRead, new DeviceReadCallback((readResponse) =>
            {
                // A null response, collection or value is skipped rather than stored, but
                // initialization below still completes.
                if (readResponse != null && readResponse.ResultCollection != null && ((ItemValue)readResponse.ResultCollection["SensorType"]).Value != null)
                {
                    _SensorTypeValue = ((ItemValue)readResponse.ResultCollection["SensorType"]).Value.ToString();
                }
                // Initialization is signalled whether or not a value was obtained, so anything
                // waiting on it is released even after an empty read.
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
                // Only client devices are asked for a live variable; on other devices the value
                // from this single read is all the feature ever sees.
                if (_Device is IClientDevice)
                {
                    InitializeFeatureVariables();
                }
            }));

        }

        private void InitializeFeatureVariables()
        {
            //Subscribe for the below mentioned variable changes
            SOLRELIO.Data.IVariable oIVariableSelfDiagOption = (_Device as IClientDevice).GetOrCreateVariable("SensorType");
            // If no variable is returned there is no subscription, and the cached value only
            // reflects the initial read.
            if (oIVariableSelfDiagOption != null)
            {
                oIVariableSelfDiagOption.ValueChanged += OnSensorTypeChanged;
            }
        }
        private void OnSensorTypeChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // The value is kept through ToString, so a numeric 3 becomes "3" and matches
                // IsSensorType3.
                _SensorTypeValue = args.Value.ToString();
            }
        }
        /// <summary>
        /// Features 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public override bool IsFeatureEnabled(string name)
        {
            bool ret = false;
            // Matching is exact string equality on both the feature name and the value. Example:
            // with value "2", "IsSensorType2" is true, "IsSensorType1" is false, and a value of
            // "02" or an unknown name yields false.
            switch (name)
            {
                case "IsSensorType1": if (_SensorTypeValue == "1")
                      ret = true;
                    break;
                case "IsSensorType2":
                    if (_SensorTypeValue == "2")
                        ret = true;
                    break;
                case "IsSensorType3":
                    if (_SensorTypeValue == "3")
                        ret = true;
                    break;
                case "IsSensorType4":
                    if (_SensorTypeValue == "4")
                        ret = true;
                    break;
                case "IsSensorType5":
                    if (_SensorTypeValue == "5")
                        ret = true;
                    break;
                case "IsSensorType6":
                    if (_SensorTypeValue == "6")
                        ret = true;
                    break;
                case "IsSensorType7":
                    if (_SensorTypeValue == "7")
                        ret = true;
                    break;
                case "IsSensorType8":
                    if (_SensorTypeValue == "8")
                        ret = true;
                    break;
                case "IsSensorType9":
                    if (_SensorTypeValue == "9")
                        ret = true;
                    break;
                   
            }
            return ret;
        }
        #endregion
    }

    /// <summary>
    /// Same read, cache and subscribe pattern for the "TransferFunction" variable, mapped to four
    /// features: IsTFNormal for "0", IsTFcylindrical for "1", IsTFCone for "2" and IsTFSphere for
    /// "3".
    /// </summary>
    public class IsTransferFunctionEnum : FeatureBase
    {
        #region Members

        /// <summary>
        /// Null until a non-null TransferFunction value is read or reported.
        /// </summary>
        private string _TransferFunctionValue;
        #endregion

        #region Constructors
        public IsTransferFunctionEnum(string name, string value, IDeviceBase device, ILogger log)
            : base(name, device, log)
        {
        }
        #endregion

        #region Methods
        public override void Read()
        {
            if (_Device == null)
                return;
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("TransferFunction"));

            _Device.ReadAsync(new OperationContext(), itemsToRead, new DeviceReadCallback((readResponse) =>
            {
                // Missing or null values are not stored, yet initialization still proceeds.
                if (readResponse != null && readResponse.ResultCollection != null && ((ItemValue)readResponse.ResultCollection["TransferFunction"]).Value != null)
                {
                    _TransferFunctionValue = ((ItemValue)readResponse.ResultCollection["TransferFunction"]).Value.ToString();
                }
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
                // Change notifications are only wired up for client devices.
                if (_Device is IClientDevice)
                {
                    InitializeFeatureVariables();
                }
            }));

        }

        private void InitializeFeatureVariables()
        {
            //Subscribe for the below mentioned variable changes
            SOLRELIO.Data.IVariable oIVariableSelfDiagOption = (_Device as IClientDevice).GetOrCreateVariable("TransferFunction");
            if (oIVariableSelfDiagOption != null)
            {
                oIVariableSelfDiagOption.ValueChanged += OnTransferFunctionChanged;
            }
        }
        private void OnTransferFunctionChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // Stored as its string form so it can be compared with the codes in
                // IsFeatureEnabled.
                _TransferFunctionValue = args.Value.ToString();
            }
        }
        /// <summary>
        /// Features 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public override bool IsFeatureEnabled(string name)
        {
            bool ret = false;
            // Feature names are matched case-sensitively, so callers must use "IsTFcylindrical"
            // with a lowercase c. Any value outside "0" to "3" makes all four features false.
            switch (name)
            {
                case "IsTFNormal": if (_TransferFunctionValue == "0")
                        ret = true;
                    break;
                case "IsTFcylindrical":
                    if (_TransferFunctionValue == "1")
                        ret = true;
                    break;
                case "IsTFCone":
                    if (_TransferFunctionValue == "2")
                        ret = true;
                    break;
                case "IsTFSphere":
                    if (_TransferFunctionValue == "3")
                        ret = true;
                    break;
            }
            return ret;
        }
        #endregion
    }
}
