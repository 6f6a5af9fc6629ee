/*
 * Extends an item identifier with the item's data: the value, its timestamp with a flag telling
 * whether the timestamp is set, a quality flag, and unit and label text. Constructors either copy
 * the identity fields from an ItemIdentifier or copy everything from another ItemValue through the
 * base copy constructor.
 */
using System;

using SOLRELIO.Util;

namespace SOLRELIO.Data
{
	public class ItemValue : ItemIdentifier
	{
        public object Value {
            get { return m_Value; } 
            set {  m_Value = value;  }
        }

        public bool QualitySpecified {
            get { return m_QualitySpecified; } 
            set { m_QualitySpecified = value; }
        }

        public DateTime Timestamp {
            get { return m_Timestamp; } 
            set { m_Timestamp = value; }
        }

        public bool TimestampSpecified {
            get { return m_TimestampSpecified;  }
            set { m_TimestampSpecified = value; }
        }

        public string Unit {
            get { return _unit; } 
            set {  _unit = value;  }
        }

        public string Label {
            get { return _label; } 
            set {  _label = value;  }
        }
            
        private object m_Value;
        /// <summary>
        /// Timestamp starts at DateTime.MinValue with TimestampSpecified false, and unit and label
        /// start as empty strings rather than null.
        /// </summary>
        private DateTime m_Timestamp = DateTime.MinValue;
        private bool m_QualitySpecified = false;
        private bool m_TimestampSpecified = false;
        private string _unit = string.Empty;
        private string _label = string.Empty;

        public ItemValue() { }

        /// <summary>
        /// Copies only the identity fields, so value, timestamp and flags keep their defaults. A
        /// null item leaves everything at its default.
        /// </summary>
        public ItemValue (ItemIdentifier item) {
            if (item != null) {
                Name = item.Name;
                ItemPath = item.ItemPath;
                ClientHandle = item.ClientHandle;
                ServerHandle = item.ServerHandle;
            }
        }

        /// <summary>
        /// User Constructor with Item Name
        /// </summary>
        /// <param name="itemName"></param>
        public ItemValue(string itemName) : base (itemName) { }

        /// <summary>
        ///  User Constructor with Item Name and Value
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="value"></param>
        public ItemValue(string itemName, object value) : base (itemName) 
            { Value = value; }

        public ItemValue (ItemValue item) : base (item) {
            if (item != null) {
                Value = item.Value;
                QualitySpecified = item.QualitySpecified;
                Timestamp = item.Timestamp;
                TimestampSpecified = item.TimestampSpecified;
                Unit = item.Unit;
                Label = item.Label;
            }
        }

        public override object Clone()
        {
            // MemberwiseClone already copies every field. Reassigning Value keeps the same object,
            // so the clone and the original share whatever Value refers to.
            ItemValue clone = (ItemValue)MemberwiseClone();
            clone.Value = Value;
            return clone;
        }

        public override string ToString()
        {
            // Name and value are joined with no separator: Name "Temp" and Value 21 give "Temp21",
            // and a null Value gives "TempNull".
            return Name + (Value == null ? "Null" : Value.ToString());
        }
	}
}
