using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Client
{
	/// <summary>
	/// EventArgs Implementation for Device/Ethernet Instance Parameter Events
	/// </summary>
	public class DataItemEventArgs:System.EventArgs
	{
		#region dataItem
		
		/// <summary>
		///  Interface to hold the device data item
		/// </summary>
		public IDataItem Item
		{
			get; protected set;
		}
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dataItem">The data item associated with the event</param>
		public DataItemEventArgs( IDataItem dataItem)
		{
			Item = dataItem;
		}

		/// <summary>
		/// Define event delegates for DataItemEventArgs
		/// </summary>
		/// <param name="sender">IDataItem owner</param>
		/// <param name="eventArgs">The data item args that have changed</param>
		public delegate void DataItemAddedEventDelegate(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Delegate for Data item disabled.
        /// </summary>
        /// <param name="sender">IDataItem owner</param>
        /// <param name="eventArgs">The data item args that have changed</param>
		public delegate void DataItemDisabledEventDelegate(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Delegate for Data item Enabled.
        /// </summary>
        /// <param name="sender">IDataItem owner</param>
        /// <param name="eventArgs">The data item args that have changed</param>
        public delegate void DataItemEnabledEventDelegate(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Delegate for Data item hidden
        /// </summary>
        /// <param name="sender">IDataItem owner</param>
        /// <param name="eventArgs">The data item args that have changed</param>
        public delegate void DataItemHiddenEventDelegate(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Delegate for Data Item read event
        /// </summary>
        /// <param name="sender">IDataItem owner</param>
        /// <param name="eventArgs">The data item args that have changed</param>
        public delegate void DataItemReadEventDelegate(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Delegate for Data Item Removed event.
        /// </summary>
        /// <param name="sender">IDataItem owner</param>
        /// <param name="eventArgs">The data item args that have changed</param>
		public delegate void DataItemRemovedEventDelegate(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Delegate for Data Item Value changed
        /// </summary>
        /// <param name="sender">IDataItem owner</param>
        /// <param name="eventArgs">The data item args that have changed</param>
		public delegate void DataItemValueChangedEventDelegate(object sender, DataItemEventArgs eventArgs);
        /// <summary>
        /// Delegate for Data Item visible event
        /// </summary>
        /// <param name="sender">IDataItem owner</param>
        /// <param name="eventArgs">The data item args that have changed</param>
		public delegate void DataItemVisibleEventDelegate(object sender, DataItemEventArgs eventArgs);
	}
}
