namespace SOLRELIO.Controls
{
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Device;
    using SOLRELIO.Localization;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    public class BindableUnitDataItem : DataItem
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="BindableUnitDataItem" /> class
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
        public BindableUnitDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Log = logger;
        }

        /// <summary>
        ///     Gets a string representation of the supplied <see cref="Value" />.
        ///     Uses the the data type and precision found in the supplied
        ///     <see cref="VariableDefinition" />.
        /// </summary>
        public override void GetFormatedText()
        {
            if (Value == null)
            {
                return;
            }

            base.GetFormatedText();
        }
    }
}
