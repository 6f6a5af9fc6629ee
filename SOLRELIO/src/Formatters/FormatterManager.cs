using System;
using System.Collections.Generic;

using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Device;
using SOLRELIO.Delegates;
using SOLRELIO.UI;

using System.Linq;

namespace SOLRELIO.Formatters
{
    /// <summary>
    /// Implimentation of the IFormatterManager Interface
    /// </summary>
    public class FormatterManager : IFormatterManager, IDisposable
    {
       
        #region Private Members

        /// <summary>
        /// Member to hold the reference to the device 
        /// </summary>
        private IDeviceBase _Device;

        /// <summary>
        /// Logger object 
        /// </summary>
        private ILogger _Log;

        /// <summary>
        /// Feature Dictionary to hold all the Features
        /// </summary>
        private Dictionary<string, IFormatter> _FormatterDictionary;

        /// <summary>
        /// Delegate object used to notify the device object of Formatter manager complete
        /// </summary>
        private AllFormattersReadCompleteDelegate _OnAllFormatterReadComplete;     

        #endregion

        #region Public Members

        /// <summary>
        /// Delegate event Used to notify the application/mediators that the read of all the feature is complete
        /// </summary>
        public event AllFormattersReadCompleteDelegate OnAllFormattersReadComplete
        {
            add { _OnAllFormatterReadComplete += value; }
            remove { _OnAllFormatterReadComplete -= value; }
        }
        #endregion

        #region Constructor
        
        /// <summary>
        /// Initialize the formatter manager object
        /// </summary>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public FormatterManager(IDeviceBase device,ILogger logger)
        {
            _Device = device;
            _Log = logger;
            _FormatterDictionary = new System.Collections.Generic.Dictionary<string, IFormatter>();
        }

        #endregion

        /// <summary>
        /// Called by the device to initialize the Formatter
        /// </summary>
        public bool Initialize()
        {
            bool result = false;

            if ((_Device == null) || (_Device.FDADeviceConfiguration == null))
            {
                _Log.Error("FormatterManager :: InitializeFormatters : Failed to initialize Formatter, FDADeviceConfiguration pointer is null", LogType.Application);
                return result;
            }

            //Retrieve the Formatter section and check for validity
            SOLRELIO.Configuration.Section FormatterSection = _Device.FDADeviceConfiguration.GetSection("formatterSection");
            if(FormatterSection == null)
            {
                _Log.Error("FormatterManager :: InitializeFormatters : Failed to initialize Formatter, error getting formatter or not defined", LogType.Application);
                return result;
            }

            //Loop tru the fomatter section to create formatter
            result = true;
            foreach (FormatterDefinition FormatDefinition in FormatterSection.Children)
            {
                if(FormatDefinition == null)
                {
                    _Log.Info("FormatterManager :: InitializeFormatters : Failed to initialize a formatter, formatter Definition in null",LogType.Application);
                    continue;
                }
                //Check for the formatter definition existance in the formatter dictionary
                if(_FormatterDictionary.ContainsKey(FormatDefinition.Name) == false)
                {
                    result = result & CreateFormatter(FormatDefinition);
                }
            }

            return result;;
        }

        /// <summary>
        /// Creates Formatter from the Formatter Definition
        /// </summary>
        /// <param name="definition"></param>
        /// <returns></returns>
        private bool CreateFormatter(SOLRELIO.Common.FormatterDefinition definition)
        {
            bool result = false;
            IFormatter NewFormatter = null;

            if ((_Device == null) || (_Device.TypeLoader == null))
            {
                _Log.Error(String.Format("FormatterManager :: InitializeFormatters : Failed to initialize a formatter {0}, TypeLoader is null", definition.Name), LogType.Application);
                return result;
            }

            Type FormatterType = _Device.TypeLoader.LoadType(definition.Type);

            if (FormatterType == null)
            {
                _Log.Error(String.Format("FormatterManager :: InitializeFormatters : Failed to initialize a formatter Type for {0} and Type {1}", definition.Name,definition.Type), LogType.Application);
                return result;
            }

            //Create an instace of the Created Type
            try
            {
                NewFormatter = Activator.CreateInstance(FormatterType, new object[] { _Device, definition, _Log }) as IFormatter;
            }
            catch (Exception exp)
            {
                _Log.Exception(String.Format("FormatterManager :: InitializeFormatters : Failed to create Formatter Type instance for the type {0}", FormatterType), exp, LogType.Application);
                return result;
            }

            if (NewFormatter == null)
            {
                _Log.Error(String.Format("FormatterManager :: InitializeFormatters : Failed to create Formatter Type instance for the type {0}", FormatterType), LogType.Application);
                return result;
            }

            //Register with the Formatter OnAllFetaureRead event
            NewFormatter.OnInitialized += new FormatterInitializedDelegate(OnFormatterInitialized);

            //Add the feature in the dictionary
            _FormatterDictionary.Add(definition.Name, NewFormatter);
            return true;
        }

        /// <summary>
        /// Event handler for the formatter Initialized notification.
        /// </summary>
        private void OnFormatterInitialized()
        {
            if (_Device == null)
            {
                _Log.Error("FeatureManager::OnFeatureInitialized:Device is null, Failed to proceed", LogType.Application);
                return;
            }

            //Ensure that all the Feastures are read
            if (IsAllFormatterRead() == true)
            {
                if (_OnAllFormatterReadComplete != null)
                {
                    _OnAllFormatterReadComplete();
                }
            }

            //Check for Client device and refresh Formatted value
            if (_Device is IClientDevice)
            {
                (_Device as IClientDevice).RefreshFormattedValue();
            }
        }

        /// <summary>
        /// Method to check for all the Formatter is read. It loops thru the Formatter dictionary to ensure all Formatter dictionary object is read
        /// </summary>
        /// <returns></returns>
        private bool IsAllFormatterRead()
        {
            if (_FormatterDictionary == null)
            {
                _Log.Error("FormatterManager::IsAllFormatterRead:Failed to read all formatter, _FormatterDictionary is null", LogType.Application);
                return false;
            }

            IFormatter NotInitFormatter = null;

            NotInitFormatter = (from F in _FormatterDictionary.Values where F.IsInitialized == false select F).FirstOrDefault();

            if (NotInitFormatter != null)
                return false;
            
            return true;
        }

        /// <summary>
        /// Get the formatter based on the name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private IFormatter GetFormatter(string name)
        {
            if (_FormatterDictionary == null)
            {
                _Log.Error("FormatterManager :: GetFormatter : Failed to get formatter, formatter collection is null", LogType.Application);
                return null;
            }

            if (String.IsNullOrEmpty(name))
            {
                _Log.Error("FormatterManager :: GetFormatter : Failed to get formatter, argument is null", LogType.Application);
                return null;
            }

            if(_FormatterDictionary.ContainsKey(name) == false)
            {
                _Log.Error("FormatterManager :: GetFormatter : Failed to get formatter, Formatter is not initialized or not part of formatter section", LogType.Application);
                return null;
            }

            return (_FormatterDictionary[name] );
        }       

        /// <summary>
        /// Get the formatted text based on the formatter Type
        /// </summary>
        public string GetFormattedText(string formatterType,Object value,string formatString)
        {
            string result = string.Empty;

            if(String.IsNullOrEmpty(formatterType) == true && (value == null))
            {
                _Log.Error("FormatterManager :: GetFormattedText : Failed to get formatter text, formatterType or value will be null", LogType.Application);
                return result;
            }
            IFormatter Formatter = GetFormatter(formatterType);
            
            if (Formatter != null)
            {
                result = Formatter.Format(value, formatString);
            }
            else
            {
                result = (value != null) ? value.ToString() : string.Empty;
                _Log.Error(String.Format("FormatterManager :: GetFormatterText : Failed to get formatter for the formatterType {0}", formatterType), LogType.Application);
            }

            return result;
        }      

        /// <summary>
        /// Reads a specific formatter based on the name
        /// </summary>
        /// <param name="formatterName"></param>
        public void ReadFormatter(string formatterName)
        {

            if (String.IsNullOrEmpty(formatterName) == true)
            {
                _Log.Error("FormatterManager::ReadFormatters:Argument is null, failed to read the formatter", LogType.Application);
                return;
            }
            //Get the formatter 
            IFormatter NewFormatter = GetFormatter(formatterName);

            if (NewFormatter == null)
            {
                _Log.Error("FormatterManager::ReadFormatters:Failed to read formatter, either formatter is not initialized or not defined in formatter sections", LogType.Application);
                return;
            }

            //Check for feature is already read
            if (NewFormatter.IsInitialized == false)
            {
                NewFormatter.InitializeFormatter();
            }

        }

        /// <summary>
        /// Reads the specified formatters in the formatter collection
        /// </summary>
        /// <param name="formatters"></param>
        public void ReadFormatters(List<string> formatters)
        {

            if (formatters == null)
            {
                _Log.Error("FormatterManager::ReadFormatters:Argument is null, failed to read the formatters", LogType.Application);
                return;
            }

             foreach(string formatter in formatters)
             {
                ReadFormatter(formatter);
             }
        }

        /// <summary>
        /// Reads all the formatter in  the formatter section
        /// </summary>
        public void ReadAll()
        {
            if (_FormatterDictionary == null)
            {
                _Log.Error("FormatterManager:ReadAll:Failed to read all features, FeatureDictionary is null", LogType.Application);
                return;
            }

            //Loop tru all the features and kick start for read
            foreach (string formatterName in _FormatterDictionary.Keys)
            {
                if (String.IsNullOrEmpty(formatterName) == false)
                {
                    ReadFormatter(formatterName);
                }
            }

            if ((_FormatterDictionary.Count == 0) || (IsAllFormatterRead()))
            {
                if (_OnAllFormatterReadComplete != null)
                {
                    _OnAllFormatterReadComplete();
                }
            }
        }

        /// <summary>
        /// Expires all the Formatters
        /// </summary>
        public void Expire()
        {
            if (_FormatterDictionary == null)
            {
                _Log.Error("FormatterManaager::Expire:Failed to expire the formatters, FormatterDictionary is null", LogType.Application);
                return;
            }

            //Loop tru all the formatters
            foreach (IFormatter formatter in _FormatterDictionary.Values)
            {
                if (formatter != null)
                    formatter.IsInitialized = false;
            }
        }

        #region IDIsposal Methods

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                //Clear all the member variables
                if (_FormatterDictionary != null)
                {
                    foreach (IFormatter Formatter in _FormatterDictionary.Values)
                    {
                        if (Formatter != null)
                        {
                            //UnRegister to the OnAllFormatterReadEvent
                            Formatter.OnInitialized -= new FormatterInitializedDelegate(OnFormatterInitialized);

                            Formatter.Dispose();
                        }
                    }
                    _FormatterDictionary.Clear();
                    _FormatterDictionary = null;
                }

                if (_Device != null)
                {
                    _Device = null;
                }
            }
        }

        #endregion
    }

}
