using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace DPI.DTM
{
    /// <summary>
    /// Called once when a print item has read its value.
    /// </summary>
    public delegate void PrintItemReadDelegate(StatusCode status);

    /// <summary>
    /// One line of the print report.
    /// </summary>
    public interface IPrintItem
    {
        string Name { get; }
        string Label { get; }
        string Value { get; }
        string Unit { get; }
        string Description { get; }

        /// <summary>
        /// Reads the value from the dataset or the device and then calls callback.
        /// </summary>
        void Read(PrintItemReadDelegate callback);
    }

    /// <summary>
    /// Base of the print items: the variable's name, label and description, and the value and
    /// unit text a Read sets. Print items are created from the FDA print section with the
    /// constructor (name, DeviceDTMBase, ILogger).
    /// </summary>
    public abstract class PrintItem : IPrintItem
    {
        #region Members
        protected string _Name;
        protected DeviceDTMBase _Dtm;
        protected IServerDevice _Device;
        protected ILogger _Log;
        protected string _Label = string.Empty;
        protected string _Description = string.Empty;
        protected string _Value = string.Empty;
        protected string _Unit = string.Empty;
        protected StatusCode _Status = StatusCode.Bad;
        protected VariableDefinition _VariableDefinition;
        #endregion

        public PrintItem(string name, DeviceDTMBase dtm, ILogger logger)
        {
            _Name = name;
            _Dtm = dtm;
            _Log = logger;
            if (_Dtm != null)
            {
                _Device = _Dtm.OnlineDevice;
                _VariableDefinition = _Dtm.GetVariableDefinition(name);
            }
            if (_VariableDefinition != null)
            {
                _Label = _Dtm.GetLocalizedString(_VariableDefinition.Label);
                _Description = _Dtm.GetLocalizedString(_VariableDefinition.Description);
            }
        }

        #region Properties
        public string Name { get { return _Name; } }
        public string Label { get { return _Label; } }
        public string Value { get { return _Value; } }
        public string Unit { get { return _Unit; } }
        public string Description { get { return _Description; } }
        #endregion

        public abstract void Read(PrintItemReadDelegate callback);

        protected void SetValue(string value)
        {
            _Value = value ?? string.Empty;
        }

        protected void SetUnit(string unit)
        {
            _Unit = unit ?? string.Empty;
        }
    }

    /// <summary>
    /// A print item showing one variable: its value (an enumeration as its label) and its unit,
    /// read from the device when the DTM is connected, else from the dataset.
    /// </summary>
    public class SimplePrintItem : PrintItem
    {
        public SimplePrintItem(string name, DeviceDTMBase dtm, ILogger logger)
            : base(name, dtm, logger)
        {
        }

        public override void Read(PrintItemReadDelegate callback)
        {
            if (_Dtm == null || _VariableDefinition == null)
            {
                _Log.Error(string.Format("SimplePrintItem :: Read : No DTM or variable definition for {0}", _Name), LogType.FILE);
                callback(StatusCode.Bad);
                return;
            }

            // A unit held in another variable is read together with the value.
            VariableDefinition unitDefinition = string.IsNullOrEmpty(_VariableDefinition.Unit) ? null : _Dtm.GetVariableDefinition(_VariableDefinition.Unit);
            bool readUnit = unitDefinition != null && !(unitDefinition is FixedUnitVariableDefinition);
            ItemCollection items = new ItemCollection();
            items.Add(new Item(_Name));
            if (readUnit)
            {
                items.Add(new Item(unitDefinition.Name));
            }

            OperationContext context = new OperationContext
            {
                OperationMode = _Dtm.ConnectionStatus == CommunicationStatus.Connected ? OperationMode.Online : OperationMode.Offline
            };
            IAsyncResult result = _Dtm.ReadAsync(context, items, readResponse =>
            {
                _Status = readResponse.Status;
                ItemValueResultCollection values = readResponse.ResultCollection;
                if (values != null && values.Contains(_Name) && values[_Name].Value != null)
                {
                    string text = values[_Name].Value.ToString();
                    SetValue(string.IsNullOrEmpty(_VariableDefinition.Enum) ? text : _Dtm.GetLocalizedString(_Device.FDADeviceConfiguration.GetEnumLabel(_Name, text)));
                }

                // A fixed unit needs no code; a unit variable gives its code in the same read.
                int unitCode = 0;
                bool hasUnit = unitDefinition != null;
                if (readUnit)
                {
                    hasUnit = values != null && values.Contains(unitDefinition.Name) && values[unitDefinition.Name].Value != null &&
                              int.TryParse(values[unitDefinition.Name].Value.ToString(), out unitCode);
                }
                if (hasUnit)
                {
                    SetUnit(_Dtm.GetLocalizedString(_Device.FDADeviceConfiguration.GetUnitText(_Name, unitCode)));
                }
                callback(_Status);
            });

            if (result == null)
            {
                callback(StatusCode.Bad);
            }
        }
    }
}
