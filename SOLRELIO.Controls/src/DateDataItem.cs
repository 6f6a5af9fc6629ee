/*
 * A date-valued data item. It keeps a current DateTime set through SetUserValue or
 * SetCurrentDataItem, and builds display text from Value, which may be a DateTime or a number of
 * seconds formatted with the definition's FormatString.
 */
using System;
using SOLRELIO.Device;
using SOLRELIO.Localization;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    public class DateDataItem : DataItem
    {
        private DateTime _CurrentDate;
        string _Format = string.Empty;

        public DateDataItem(SOLRELIO.Common.VariableDefinition dataItemDefinition,
              IClientDevice device,
              IResourceProvider stringProvider,
              ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            // Log
            _Log = logger;

            // Without a definition _Format stays empty, and numeric values then never produce
            // text.
            if (dataItemDefinition == null)
            {
                return;
            }

            _Format = dataItemDefinition.FormatString;
        }

        public void SetCurrentDataItem(DateTime date)
        {
            _CurrentDate = date;
        }

        public override void GetFormatedText()
        {
            if (Value == null)
            {
                _Log.Debug("DateDataItem :: GetFormatedText : Value is Null.");
                return;
            }

            // A DateTime value is round-tripped through its string form and shown as its date
            // part, with a midnight time, in the default format.
            if (Value is DateTime)
            {
                DateTime date;
                if (DateTime.TryParse(Value.ToString(), out date))
                {
                    _Text = date.Date.ToString();
                }
                return;
            }

            double seconds;
            // Numeric text is read as seconds added to a fixed base date. secs comes from a
            // separate integer parse, so zero and fractional text such as "90.5" both give "None".
            // Example: "86400" adds one day before formatting with _Format; an empty format leaves
            // _Text unchanged.
            if (double.TryParse(Value.ToString(), out seconds))
            {
                TimeSpan ts = TimeSpan.FromSeconds(seconds);
                int secs;
                int.TryParse(Value.ToString(), out secs);
                if (secs == 0)
                {
                    _Text = "None";
                    return;
                }

                DateTime date = new DateTime(1996,1,1);
                DateTime time = date;

                time = date + ts;
                if (string.IsNullOrEmpty(_Format))
                {
                    return;
                }

                _Text = string.Format(_Format, time);
            }
        }

        public DateTime GetCurrentDataItem()
        {
            return _CurrentDate; 
        }


        public override void SetUserValue(object value)
        {
            if (value == null)
            {
                _Log.Info("DateDataItem :: SetUserValue : value is Null.");
                return;
            }

            // On a failed parse TryParse writes DateTime.MinValue into _CurrentDate, and the user
            // value is not updated.
            if (DateTime.TryParse(value.ToString(), out _CurrentDate))
            {
                base.SetUserValue(_CurrentDate);
                OnPropertyChanged("Value");
            }
        }
    }
}
