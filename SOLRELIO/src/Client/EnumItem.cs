using System;
using System.Linq;
using System.Windows;

using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Core;

namespace SOLRELIO.Client
{
    public class EnumItem :SOLRELIOBase,  IComparable
    {
        // EnumItemDefinition
        public EnumItemDefinition EnumItemDefinition { get; set; }
        

        // Enum definition name
        private String name;

        public String Name  
        {
            get { return name; }
            set { name = value; }
        }

        // Enum definition value
        protected object value;

        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        // Enum text, i.e. visible label property
        private String text;

        public String Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// EnumItem will remain the current item in TMV even if it is removed from the EnumValid
        /// </summary>
        public Boolean CurrentItem
        {
            set;
            get;
        }

        // Specifies whether the item should be visible to the user or not
        private bool _Visible = true;

        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;
                this.OnPropertyChanged("Visible");
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public EnumItem(ILogger logger):base(logger)
        {
            _Log = logger;
            CurrentItem = false;
        }

        public EnumItem(String name, Object value, ILogger logger)
            : base(logger)
        {
            _Log = logger;
            Name = name;
            Value = value;
            this.CurrentItem = false;
        }

        public EnumItem(String name, Object value, String text, ILogger logger)
            : this(name, value, logger)
        {
            Text = text;
            this.CurrentItem = false;
        }
       
        // Equals method must be implemented since Collection.Contains
        // uses this method for determine equality
        /// <summary>
        /// Used to Comapare two enumItem items
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
             EnumItem rhsEnumItem = obj as EnumItem;
            if (rhsEnumItem == null)
                return false;

            if (rhsEnumItem.Name == Name)
                return true;

            return false;
        }

        /// <summary>
        /// Gets the hash code for the current name
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Converts the object to String 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Compares two EnumItems 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(Object obj)
        {
            if (obj == null)
                return -1;

            if (obj is EnumItem)
            {
                EnumItem that = obj as EnumItem;
                
                if (this.Name == that.Name)
                    return 0;
                return String.CompareOrdinal(this.Name, that.Name);
            }
            
           return -1;                
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
               EnumItemDefinition = null;
            }

            base.Dispose(disposing);
        }
    }
}
