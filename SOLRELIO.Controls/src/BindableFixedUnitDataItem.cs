namespace SOLRELIO.Controls
{
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Device;
    using SOLRELIO.Localization;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    public class BindableFixedUnitDataItem : DataItem
    {
        private ILogger _Log;

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="DataItem" /> class
        ///     which will use the supplied <see cref="IClientDevice" /> and
        ///     <see cref="IResourceProvider" />
        /// </summary>
        /// <param name="dataItemDefinition">
        /// Contains properties that are used
        /// to describe a data item.
        /// </param>
        /// <param name="device">
        /// the device that this DataItem
        /// belongs to.
        /// </param>
        /// <param name="stringProvider">the string provider</param>
        /// <param name="logger">the logger.</param>
        public BindableFixedUnitDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Log = logger;

            if (stringProvider == null || dataItemDefinition == null)
            {
                if (_Log != null)
                {
                    _Log.Error("BindableFixedUnitDataItem :: ResourceProvider is Null.", LogType.FileOnly);
                }

                return;
            }

            Value = stringProvider.GetString(dataItemDefinition.Label);
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Sets the value to the label translated for the current culture.
        /// </summary>
        public override void OnCultureChanged(string culture)
        {
            if (_Definition == null || _ResourceProvider == null)
            {
                return;
            }

            Value = _ResourceProvider.GetString(_Definition.Label);
        }

        /// <summary>
        ///     Sets the text to the translated label found in the supplied
        ///     <see cref="VariableDefinition" />.
        /// </summary>
        public override void GetFormatedText()
        {
            if (_Definition == null || _ResourceProvider == null)
            {
                return;
            }

            _Text = _ResourceProvider.GetString(_Definition.Label);
        }

        #endregion
    }
}
