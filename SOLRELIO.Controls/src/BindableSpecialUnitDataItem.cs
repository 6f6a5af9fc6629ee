namespace SOLRELIO.Controls
{
    using System;

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Device;
    using SOLRELIO.Localization;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    ///     This class should only be used when a process variable holds its unit value as an enumeration in the configuration.
    ///     This class will display the unit value of a process in the displayText of enum item bound to it.
    /// </summary>
    internal class BindableSpecialUnitDataItem : EnumDataItem
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="BindableSpecialUnitDataItem" /> class
        ///     which will use the supplied <see cref="IClientDevice" /> and
        ///     <see cref="IResourceProvider" />
        /// </summary>
        /// <param name="dataItemDefinition">
        ///     Contains properties that are used
        ///     to describe a data item.
        /// </param>
        /// <param name="device">
        ///     the device that this DataItem
        ///     belongs to.
        /// </param>
        /// <param name="stringProvider">the string provider</param>
        /// <param name="logger">logger instance</param>
        public BindableSpecialUnitDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Log = logger;
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Gets a string representation of the supplied <see cref="EnumItem.Value" />.
        ///     Uses the special unit tag found in the configuration
        /// </summary>
        public override void GetFormatedText()
        {
            string specialUnitText = String.Empty;

            if (Value == null || _Device == null)
            {
                _Log.Error("BindableSpecialUnitDataItem :: GetFormatedText : Value is Null. ", LogType.FileOnly);
                return;
            }

            if (Value.ToString() == "253" || Value.ToString() == "255")
            {
                VariableDefinition dataItemDefinition = _Device.GetVariableDefinition(Name);
                if (dataItemDefinition == null)
                {
                    return;
                }
                
                IVariable dataItem = _Device.GetOrCreateVariable(dataItemDefinition.SpecialUnit);
                if (dataItem == null)
                {
                    return;
                }

                if (dataItem.Value != null)
                {
                    _Text = dataItem.Value.ToString();
                    return;
                }

                var readItems = new ItemCollection();
                readItems.Add(new Item(dataItemDefinition.SpecialUnit));
                _Device.ReadAsync(new OperationContext { Priority = Core.Priorities.High, OperationMode = _Device.OperationMode }, readItems, delegate(ReadResponse response)
                {
                    if (response != null
                        && response.ResultCollection != null
                        && response.ResultCollection.Contains(dataItemDefinition.SpecialUnit)
                        && response.ResultCollection[dataItemDefinition.SpecialUnit].Value != null)
                    {
                        _Text = response.ResultCollection[dataItemDefinition.SpecialUnit].Value.ToString();
                        _Log.Debug(String.Format("Read Special unit from device. Special Unit for {0} is : {1}", dataItemDefinition.SpecialUnit, specialUnitText), LogType.FileOnly);
                    }
                });

                return;
            }

            base.GetFormatedText();
        }

        #endregion
    }
}
