namespace SOLRELIO.Controls
{
    using System;

    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Device;
    using SOLRELIO.Localization;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    ///     This class should only be used when ProcessVariable's are marked as "Read only" in the configuration.
    ///     This class supposes when ever a process variable's "Value" is set, the "Text" property is retrieved from the device.
    /// </summary>
    public class BindablePVDataItem : EnumDataItem
    {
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
        /// <param name="logger">logger instance</param>
        public BindablePVDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _BindableItemCollection = new DataItemCollection();
        }

        #endregion

        #region Private Methods

        private DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            DataItem bindableDataItem = null;

            if (_BindableItemCollection == null)
            {
                _BindableItemCollection = new DataItemCollection();
            }

            if (_BindableItemCollection.Contains(dataItemName))
            {
                bindableDataItem = _BindableItemCollection[dataItemName] as DataItem;
            }
            else
            {
                if (_Device == null)
                {
                    _Log.Error("BindablePVDataItem :: GetOrCreateBindableDataItem : Device is Null.", LogType.FileOnly);
                    return bindableDataItem;
                }

                bindableDataItem = _Device.CreateBindableDataItem(dataItemName) as DataItem;
                _BindableItemCollection.Add(bindableDataItem);
            }

            return bindableDataItem;
        }

        #endregion

        #region Public Methods

        public override void SetValue(object value)
        {
            base.SetValue(value);
        }
        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if (disposing && _BindableItemCollection != null)
            {
                _BindableItemCollection.Dispose();
                _BindableItemCollection = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        private DataItemCollection _BindableItemCollection;
    }
}
