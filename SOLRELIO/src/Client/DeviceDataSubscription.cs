/*
 * Keeps a named set of data items for one session on a client device and reads them from that
 * device while the subscription is active. Callers add or remove items and call Subscribe to
 * activate it. IsExpired reports whether SubscriptionInterval seconds have passed since the last
 * read, and Execute is the read step that subclasses implement. In the interval subclass, each
 * read blocks until the device answers, and its results go into the device's variables before
 * being raised to DeviceSubscriptionEvent listeners. Unsubscribe stops result handling and cancels
 * the session's pending device requests.
 */
using System;
using System.Collections.Generic;


using SOLRELIO.Util;
using SOLRELIO.Data;

namespace SOLRELIO.Client
{
	public abstract class DeviceDataSubscription : IDeviceDataSubscription, IDisposable
	{
		#region protected members

		protected  string _SessionID;
		protected Device.IClientDevice _Device;
		protected bool _IsActive;
		protected ItemCollection _ItemsToSubscribeCollection = new ItemCollection();
		protected DeviceSubscriptionEventDelegate _DeviceSubscriptionEvent;
		/// <summary>
		/// Time of the last completed read; MinValue makes a new subscription count as expired at
		/// once.
		/// </summary>
		protected DateTime _lastReadTime = DateTime.MinValue;
		#endregion

		#region constructor
		public DeviceDataSubscription(string name, Device.IClientDevice device, string sessionID)
		{
			_SessionID = Guid.Empty.ToString();
			Name = name;
			_SessionID = sessionID;
			
			_Device = device;
			isUpdateOnce = false;
			UpdatedOnce = false;
			// Default interval of 10 seconds, used by IsExpired.
			SubscriptionInterval = 10;
		}
		#endregion

		#region  public members
		
		public string SessionId
		{
			get { return _SessionID; }
		}

		public  bool UpdatedOnce
		{
			get; set;
		}
		public string Name
		{
			get; protected set;
		}

		public int SubscriptionInterval
		{
			get; set;
		}
		
		public bool isUpdateOnce
		{
			get; set;
		}
		
		public bool IsActive
		{
			get { return _IsActive; }
		}
		#endregion

		#region constructors

		#endregion

		#region public methods

		public abstract void Execute();
		#endregion

		#region public events
		public event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent
		{
			add
			{
				_DeviceSubscriptionEvent += value;
			}
			remove
			{
				_DeviceSubscriptionEvent -= value;
			}
		}
		#endregion
		private Core.Priorities  _SubscriptionPriority = Core.Priorities.None;
		public Core.Priorities Priority 
		{
			get
			{
				return _SubscriptionPriority;
			}
			set 
			{
				_SubscriptionPriority = value;
			}

		}
		/// <summary>
		/// Items are unique by name: a second item whose name is already present is ignored, not
		/// replaced.
		/// </summary>
		public void AddItem (SOLRELIO.Data.Item item)
		{
			if (!ContainsItem(item.Name))
			{
				_ItemsToSubscribeCollection.Add (item);
			}
		}

		/// <summary>
		/// Each item name is followed by a semicolon, so items A and B give "A;B;" and no items
		/// give an empty string.
		/// </summary>
		public override string ToString ()
		{
			string subscribedItemList = string.Empty;
			if (_ItemsToSubscribeCollection != null)
			{
				foreach (SOLRELIO.Data.Item item in _ItemsToSubscribeCollection)
				{
					subscribedItemList += item.Name + ";";
				}
			}
			return subscribedItemList;
		}

		public void AddItems (ItemCollection items)
		{
			foreach (Data.Item item  in items)
			{
				AddItem (item);
			}
		}

		public bool ContainsItem (string itemName)
		{
			return _ItemsToSubscribeCollection.Contains(itemName);
		}

		public void RemoveItem (string itemName)
		{
			if (ContainsItem(itemName))
			{
				_ItemsToSubscribeCollection.Remove (itemName);
			}
		}

		public void RemoveAllItems ()
		{			
			_ItemsToSubscribeCollection.Clear ();
		}
		
		/// <summary>
		/// Clearing UpdatedOnce lets callers tell whether a read has completed since this
		/// activation; the interval subclass sets it again in its read callback.
		/// </summary>
		public void Subscribe ()
		{
			_IsActive = true;
			UpdatedOnce = false;
		}

		/// <summary>
		/// Clearing the flag first makes a callback still in flight drop its results instead of
		/// raising the event.
		/// </summary>
		public void Unsubscribe ()
		{
			_IsActive = false;
			_Device.CancelRequests (_SessionID, true);
		}

		/// <summary>
		/// True once SubscriptionInterval seconds have passed since the last read: with a read at
		/// time t and the default 10, it stays false until t+10s and is true from then on. A zero
		/// or negative interval makes it true on every check.
		/// </summary>
		public bool IsExpired
		{
			get
			{
				DateTime time = _lastReadTime.AddSeconds(SubscriptionInterval);
				if (time.Ticks > DateTime.Now.Ticks)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Returns the internal collection itself, so changes made through it alter what is
		/// subscribed.
		/// </summary>
		public Data.ItemCollection GetItems()
		{
			return _ItemsToSubscribeCollection;
		}



		#region protected methods
		/// <summary>
		/// Skips null or unnamed results; for each other result, the device supplies the variable
		/// by name, creating it if needed, and the variable is updated and raises its change
		/// notification before the next result is handled.
		/// </summary>
		protected void UpdateVariableCollection (Data.ItemValueResultCollection resultCollection)
		{
			foreach (SOLRELIO.Data.ItemValueResult valueResult in resultCollection)
			{
				if(valueResult != null  && !string.IsNullOrEmpty(valueResult.Name))
				{
					Data.IVariable internalVariable = _Device.GetOrCreateVariable(valueResult.Name);
					if (internalVariable != null)
					{
						internalVariable.UpdateValue (valueResult);
						internalVariable.FireValueChanged ();
					}
				}
			}
		}
		#endregion
		#region IDisposable
		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}
		/// <summary>
		/// Only the item collection is released, and only when called from Dispose.
		/// </summary>
		protected virtual void Dispose(bool disposable)
		{

			if (disposable)
			{
				if (_ItemsToSubscribeCollection != null)
				{
					_ItemsToSubscribeCollection.Dispose ();
				}
			}
		}
		#endregion
	}

	public class DeviceDataIntervalSubscription: DeviceDataSubscription
	{
		public DeviceDataIntervalSubscription(string name, Device.IClientDevice device, string sessionID) :base(name,device,sessionID)
		{}
		/// <summary>
		/// Reads only when there are items, the subscription is active and at least one listener is
		/// attached; otherwise it returns without touching the device or the last read time.
		/// </summary>
		public override void Execute()
		{
			if (_ItemsToSubscribeCollection == null || _ItemsToSubscribeCollection.Count == 0)
			{
				return;
			}
			if (_IsActive)
			{
				if (_DeviceSubscriptionEvent != null )
				{
					// The callback stamps the read time first, so even an empty response resets
					// the interval; results are applied and raised only while the subscription is
					// still active.
					IAsyncResult result = _Device.ReadAsync(new Common.OperationContext() { Priority = Priority, SessionID = _SessionID, OperationMode = _Device.OperationMode }, _ItemsToSubscribeCollection, delegate(ReadResponse response)
					{
						_lastReadTime = System.DateTime.Now;
						if (_Device != null && response != null && _IsActive)
						{
							if (_DeviceSubscriptionEvent != null && response.ResultCollection!= null)
							{
								UpdatedOnce = true;
								
								UpdateVariableCollection (response.ResultCollection);

								if (_DeviceSubscriptionEvent != null)
								{
									SubscriptionEvent eventResponse = new SubscriptionEvent(response);

									_DeviceSubscriptionEvent(this, eventResponse);
								}
							}
						}
					});
					// When the device provides a wait handle, Execute returns only after the read
					// has completed.
					if (result != null && result.AsyncWaitHandle != null)
					{
						result.AsyncWaitHandle.WaitOne(); 
					}
					// Stamps the read time again after the wait, so IsExpired counts from the end
					// of this call even if the callback did not run.
					_lastReadTime = System.DateTime.Now;
				}



			}
		}
	}

}
