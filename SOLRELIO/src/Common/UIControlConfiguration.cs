using System;
using SOLRELIO.Configuration;
using SOLRELIO.Util;
using System.Windows.Media;
using System.Windows;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Holds the settings of one UI control as read from configuration; each property tagged with
    /// ConfigXMLField carries the name of the attribute it maps to, and the properties start from
    /// the defaults set below until configuration sets them.
    /// </summary>
    [Serializable]
    public class ControlDefinition : ConfigurationElement
    {
	    /// <summary>
	    /// Null until configured; none of these private fields is read anywhere except through its
	    /// own property.
	    /// </summary>
	    private string _BackColor = null;
		private string _Formatstring = null;
		private string _Formatter = null;
		private string _Access = null;
		/// <summary>
		/// MaxWidth and MaxLength start at 0, while Height, Width, MinWidth and LabelWidth start at
		/// -1, so code reading them must tell the two defaults apart.
		/// </summary>
		private int _maxwidth = 0;     
        private bool _IsDefault = false;
		private int _maxLength = 0;
        private string _DataItem = null;
		private bool _autoWrite = false;
		private string _groupName = null;
		private bool _isImageRadioButton = false;
        private string _Action = null;  

        /// <summary>
        /// Sets the starting values; a property that configuration never sets keeps the value
        /// assigned here.
        /// </summary>
        public ControlDefinition()
        {
            Enabled = true;
            Visible = true;
            LazyLoad = false;
            Prepend = 0;
            Span = 1;
            Append = 0;
            IsLast = false;
            NoTitle = false;
            DefaultUnit = string.Empty;
            // Stores an empty string rather than a name, so the DataItem getter falls back to Name
            // until a non-empty data item is set.
            DataItem = string.Empty;
            UnitItem = string.Empty;
            LabelItem = string.Empty;
            Enumeration = string.Empty;
            EnableIf = string.Empty;
            ShowUnit = true;
            // Dock holds the enum member's name as text, here the name of DockEnum.None, not the
            // enum value itself.
            Dock = DockEnum.None.ToString();
            IsDockFill = false;
            Bold = false;
            PrefixLabel = string.Empty;
            Delimiter = string.Empty;
            Scroll = false;
            // Name starts as "Layout", so a control with no name, no data item and no action
            // reports "Layout" for DataItem and Action.
            Name = "Layout";
            IsDynamic = true;
        }

        /// <summary>
        /// Does nothing, so ControlDefinition and its subclasses add no setup step beyond the
        /// constructor.
        /// </summary>
        public override void Initialize()
        {
        }

        [ConfigXMLField("backColor")]
		public string BackColor
    	{
    		get    		
			{ 
				return _BackColor;
			}
			set
			{
				_BackColor = value;
			}
		}

        /// <summary>
        /// -1 is the unset height; the value is passed through unchanged, with no range check.
        /// </summary>
        protected int _Height = -1;

        [ConfigXMLField("height")]
        public int Height
        {
            get
            {
                return _Height;
            }
            set
            {
                _Height = value;
            }
        }
        [ConfigXMLField("formatString")]
		public string FormatString
        {
            get
            {
                return _Formatstring;
            }
            set
            {
                _Formatstring = value;
            }
        }
		
        [ConfigXMLField("formatter")]
		public string Formatter
        {
            get
            {
                return _Formatter;
            }
            set
            {
                _Formatter = value;
            }
        }

        private string _ErrorDescription = string.Empty;

        [ConfigXMLField("errorDescription")]
        public string ErrorDescription
        {
            get
            {
                return _ErrorDescription;
            }
            set
            {
                _ErrorDescription = value;
            }
        }

        private string _Description = string.Empty;

        [ConfigXMLField("description")]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

		[ConfigXMLField("access")]
		public string Access
        {
            get
            {
                return _Access;
            }
            set
            {
                _Access = value;
            }
        }

        [ConfigXMLField("elementIndex")]
        public int ElementIndex { get; set; }
	
        /// <summary>
        /// Unlike MaxWidth, which starts at 0, the minimum width starts at -1.
        /// </summary>
        private int _Minwidth = -1;

        [ConfigXMLField("minwidth")]
        public int MinWidth
        {
            get
            {
                return _Minwidth;
            }
            set
            {
                _Minwidth = value;
            }
        }

        [ConfigXMLField("maxwidth")]
        public int MaxWidth
        {
            get
            {
                return _maxwidth;
            }
            set
            {
                _maxwidth = value;
            }
        }

        protected int _Width = -1;
        [ConfigXMLField("width")]
        public int Width
        {
            get
            {
                return _Width;
            }
            set
            {
                _Width = value;
            }
        }
		
		[ConfigXMLField("isDefault")]
		public bool IsDefault
        {
            get
            {
                return _IsDefault;
            }
            set
            {
                _IsDefault = value;
            }
        }


        [ConfigXMLField("maxLength")]
        public int MaxLength
        {
            get
            {
                return _maxLength;
            }
            set
            {
                _maxLength = value;
            }
        }

        [ConfigXMLField("tabIndent")]
        public int TabIndent { get; set; }

        [ConfigXMLField("noTitle")]
        public bool NoTitle { get; set; }

        [ConfigXMLField("toolTip")]
        public string ToolTip { get; set; }
		
		[ConfigXMLField("textAlignment")]
        public string TextAlignment { get; set; }

        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment { get; set; }
        
        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment { get; set; }
        
        [ConfigXMLField("scroll")]
        public bool Scroll { get; set; }

        [ConfigXMLField("navigationEvent")]
        public bool NavigationEvent { get; set; }

        /// <summary>
        /// Maps to the "dataItem" attribute; the getter substitutes Name whenever the stored value
        /// is null or empty.
        /// </summary>
        [ConfigXMLField("dataItem")]
        public string DataItem
        {
            get
            {
                // Empty counts as unset here: with Name "Speed" and dataItem "" or absent,
                // DataItem returns "Speed", and with dataItem "Torque" it returns "Torque".
                if (!string.IsNullOrEmpty(_DataItem))
                    return _DataItem;
                else
                    return Name;
            }
            set
            {
                _DataItem = value;
            }
        }

        [ConfigXMLField("italic")]
        public bool Italic { get; set; }

        [ConfigXMLField("underline")]
        public bool Underline { get; set; }

        [ConfigXMLField("bold")]
        public bool Bold { get; set; }

        [ConfigXMLField("showUnit")]
        public bool ShowUnit { get; set; }

        [ConfigXMLField("enumeration")]
        public string Enumeration { get; set; }

        [ConfigXMLField("unitItem")]
        public string UnitItem { get; set; }
        
        [ConfigXMLField("labelItem")]
        public string LabelItem { get; set; }

        [ConfigXMLField("defaultUnit")]
        public string DefaultUnit { get; set; }

        [ConfigXMLField("prefixLabel")]
        public string PrefixLabel { get; set; }

        [ConfigXMLField("Delimiter")]
        public string Delimiter { get; set; }

        /// <summary>
        /// Defaults to -1 through _LabelWidth, declared below the property.
        /// </summary>
        [ConfigXMLField("labelwidth")]
        public int LabelWidth
        {
            get
            {
                return _LabelWidth;
            }
            set
            {
                _LabelWidth = value;
            }
        }

        protected int _LabelWidth = -1;

        [ConfigXMLField("margin")]
        public string Margin
        {
            get
            {
                return _Margin;
            }
            set
            {
                _Margin = value;
            }
        }

        /// <summary>
        /// Margin stays text, empty by default, with no parsing done here.
        /// </summary>
        protected string _Margin = string.Empty;

        [ConfigXMLField("left")]
        public int Left
        {
            get
            {
                return _left;
            }
            set
            {
                _left = value;
            }
        }

        /// <summary>
        /// Left starts at 5 and, unlike Top, accepts any value, negatives included.
        /// </summary>
        protected int _left = 5;

        /// <summary>
        /// Top never holds less than 20, both by default and after any set.
        /// </summary>
        [ConfigXMLField("top")]
        public int Top
        {
            get
            {
                return _top;
            }
            set
            {
                // Clamps low values: setting 5 or -3 stores 20, setting 20 stores 20, and setting
                // 35 stores 35.
                if (value < 20)
                    _top = 20;
                else
                    _top = value;
            }
        }
        protected int _top = 20;


        [ConfigXMLField("halign")]
        public string Halign
        {
            get
            {
                return _halign;
            }
            set
            {
                _halign = value;
            }
        }

        private string _halign = string.Empty;

        [ConfigXMLField("valign")]
        public string Valign
        {
            get
            {
                return _valign;
            }
            set
            {
                _valign = value;
            }
        }

        private string _valign = string.Empty;

        /// <summary>
        /// Enabled starts true twice over, through the field initializer and again in the
        /// constructor.
        /// </summary>
        [ConfigXMLField("enabled")]
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
            }
        }

        private bool _Enabled = true;

        [ConfigXMLField("visible")]
        public bool Visible { get; set; }

        [ConfigXMLField("enableIf")]
        public string EnableIf { get; set; }

        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }

        [ConfigXMLField("isDockFill")]
        public bool IsDockFill { get; set; }

        [ConfigXMLField("dock")]
        public string Dock { get; set; }

        [ConfigXMLField("lazyLoad")]
        public bool LazyLoad { get; set; }

        /// <summary>
        /// Span defaults to 1, with Prepend and Append at 0 and IsLast false, all set in the
        /// constructor.
        /// </summary>
        [ConfigXMLField("span")]
        public int Span { get; set; }

        [ConfigXMLField("prepend")]
        public int Prepend { get; set; }

        [ConfigXMLField("append")]
        public int Append { get; set; }

        [ConfigXMLField("isLast")]
        public bool IsLast { get; set; }

        /// <summary>
        /// Mapped to the "bindableItemName" attribute and read or written through
        /// BinadableItemName.
        /// </summary>
        private string _BindableItemName = string.Empty;

        [ConfigXMLField("bindableItemName")]
        public string BinadableItemName
        {
            get
            {
                return _BindableItemName;
            }
            set
            {
                _BindableItemName = value;
            }
        }

        [ConfigXMLField("row")]
        public int Row { get; set; }

        [ConfigXMLField("column")]
        public int Column { get; set; }

		[ConfigXMLField("autoWrite")]
		public bool AutoWrite
		{
			get
			{
				return _autoWrite;
			}
			set
			{
				_autoWrite = value;
			}
		}
		
		[ConfigXMLField("groupName")]
        public string GroupName 
		{
			get
			{
				return _groupName;
			}
			set
			{
				_groupName = value;
			}
		}

        [ConfigXMLField("background")]
        public string Background { get; set; }

        [ConfigXMLField("foreground")]
        public string Foreground { get; set; }
		
		[ConfigXMLField("isImageRadioButton")]
		public bool IsImageRadioButton
		{
			get
			{
				return _isImageRadioButton;
			}
			set
			{
				_isImageRadioButton = value;
			}
		}

        [ConfigXMLField("minimum")]
        public string Minimum { get; set; }

        [ConfigXMLField("maximum")]
        public string Maximum { get; set; }

        /// <summary>
        /// Interval is text with a default of "1"; Minimum and Maximum default to null and are not
        /// checked against it.
        /// </summary>
        private string _Interval = "1";

        [ConfigXMLField("interval")]
        public string Interval
        {
            get
            {
                return _Interval;
            }
            set
            {
                _Interval = value;
            }
        }

        /// <summary>
        /// Maps to the "action" attribute; the getter falls back to Name only when nothing was
        /// stored.
        /// </summary>
        [ConfigXMLField("action")]
        public string Action
        {
            get
            {
                // Only null triggers the fallback: an action set to "" returns "", not Name, which
                // differs from DataItem, which also treats empty as unset.
                if (_Action == null)
                    return Name;
                else
                    return _Action;
            }
            set
            {
                _Action = value;
            }
        }

        [ConfigXMLField("actionType")]
        public string ActionType { get; set; }

        [ConfigXMLField("alertMessage")]
        public string AlertMessage { get; set; }

        [ConfigXMLField("preCondition")]
        public string PreCondition { get; set; }

        /// <summary>
        /// IsDynamic is set true in the constructor, so a control counts as dynamic unless
        /// configuration sets it false.
        /// </summary>
        [ConfigXMLField("isDynamic")]
        public bool IsDynamic { get; set; }
	}
	
    /// <summary>
    /// Adds nothing to ControlDefinition, so a container gets every control default, including the
    /// "Layout" name and the fallbacks of DataItem and Action.
    /// </summary>
    [Serializable]
    public class ContainerDefinition : ControlDefinition
    {
        public ContainerDefinition()
        { }
    }
    
    /// <summary>
    /// Adds nothing to ContainerDefinition and inherits the same defaults.
    /// </summary>
    [Serializable]
    public class LayoutDefinition : ContainerDefinition
    {
        public LayoutDefinition()
        { }
    }
    
    /// <summary>
    /// Holds subscription settings; PublishingInterval starts at 0, UpdateOnce starts false and
    /// Priority starts as the text "Medium".
    /// </summary>
    [Serializable]
    public class SubscriptionDefinition : ConfigurationElement
    {
        [ConfigXMLField("publishingInterval")]
        public int PublishingInterval { get; set; }
        
        [ConfigXMLField("updateOnce")]
        public bool UpdateOnce { get; set; }

        private string _Priority = "Medium";

		[ConfigXMLField("priority")]
		public string Priority
		{
			get
			{
				return _Priority;
			}
			set
			{
				_Priority = value;
			}
		}

		public SubscriptionDefinition()
		{}
	}
	
    /// <summary>
    /// Holds the settings of a menu group; unlike ControlDefinition, its Action has no fallback and
    /// stays null until set.
    /// </summary>
    [Serializable]
    public class MenuGroupDefinition : ConfigurationElement
    {
		[ConfigXMLField("smallIconPath")]
        public string SmallIconPath { get; set; }
        
        [ConfigXMLField("action")]
        public string Action { get; set; }

        /// <summary>
        /// A menu group counts as a device menu unless configuration sets isDeviceMenu to false.
        /// </summary>
        private bool _IsDeviceMenu = true;

        [ConfigXMLField("isDeviceMenu")]
        public bool IsDeviceMenu
        {
            get
            {
                return _IsDeviceMenu;
            }
            set
            {
                _IsDeviceMenu = value;
            }
        }

        private string _ActionType = string.Empty;

        [ConfigXMLField("actionType")]        
        public string ActionType
        {
            get
            {
                return _ActionType;
            }
            set
            {
                _ActionType = value;
            }
        }
    }
    
    [Serializable]
    public class FormatterDefinition : ConfigurationElement
    {
        public FormatterDefinition()
        { }
    }
  
    [Serializable]
    public class RelationalVariableCollectionDefinition : ConfigurationElement
    {
        public RelationalVariableCollectionDefinition()
        {}
    }

    /// <summary>
    /// Holds one variable's settings; the constructor fixes the defaults for every variable
    /// subclass before their own constructors run.
    /// </summary>
    [Serializable]
    public class VariableDefinition : ConfigurationElement
    {
        public VariableDefinition()
        {
            // Source and StorageType hold enum member names as text, here the names of
            // VariableSourceEnum.Device and StorageTypeEnum.Static.
            Source = VariableSourceEnum.Device.ToString();
            StorageType = StorageTypeEnum.Static.ToString();
            // The limits start empty rather than null, while MinValue and MaxValue are ints that
            // start at 0.
            LowerLimit = string.Empty;
            UpperLimit = string.Empty;
            IsSort = false;
            // Starts false here; the unit subclasses set it true after this base constructor has
            // run.
            UpdateOnWrite = false;
            IsCacheable = false;
        }

        private string _DataType;

        /// <summary>
        /// Virtual so a subclass can change how the data type is reported; the Formatter getter
        /// reads the field, not this property.
        /// </summary>
        [ConfigXMLField("dataType")]
        public virtual string DataType
        {
            get
            {
                return _DataType;
            }
            set
            {
                _DataType = value;
            }
        }

        private string _Description = string.Empty;

        [ConfigXMLField("description")]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        private string _SpecialUnit;

        [ConfigXMLField("specialUnit")]
        public string SpecialUnit
        {
            get
            {
                return _SpecialUnit;
            }
            set
            {
                _SpecialUnit = value;
            }
        }

        private string _DynamicPrecision;

        [ConfigXMLField("dynamicPrecision")]
        public string DynamicPrecision
        {
            get
            {
                return _DynamicPrecision;
            }
            set
            {
                _DynamicPrecision = value;
            }
        }

        private string _Formatstring = null;

        [ConfigXMLField("formatString")]
        public string FormatString
        {
            get
            {
                return _Formatstring;
            }
            set
            {
                _Formatstring = value;
            }

        }

        private string _Formatter = null;

        /// <summary>
        /// Maps to the "formatter" attribute; the getter falls back to the data type when no
        /// formatter was stored.
        /// </summary>
        [ConfigXMLField("formatter")]
        public string Formatter
        {
            get
            {
                // Only null falls back: with dataType "Float" and no formatter this returns
                // "Float", while a formatter set to "" returns "".
                return _Formatter == null ? _DataType : _Formatter;
            }
            set
            {
                _Formatter = value;
            }
        }

        private string _Source;

        [ConfigXMLField("source")]
        public string Source
        {
            get
            {
                return _Source;
            }
            set
            {
                _Source = value;
            }
        }

		[ConfigXMLField("updateOnWrite")]
		public bool UpdateOnWrite { get; set; }

		private string _Access;

        [ConfigXMLField("access")]
        public string Access
        {
            get
            {
                return _Access;
            }
            set
            {
                _Access = value;
            }
        }
        
        [ConfigXMLField("prefixLabel")]
        public string PrefixLabel { get; set; }

        [ConfigXMLField("minValue")]
        public int MinValue { get; set; }
        
        [ConfigXMLField("maxValue")]
        public int MaxValue { get; set; }
        
        [ConfigXMLField("upperLimit")]
        public string UpperLimit { get; set; }
        
        [ConfigXMLField("lowerLimit")]
        public string LowerLimit { get; set; }

        [ConfigXMLField("storageType")]
        public string StorageType { get; set; }

        [ConfigXMLField("isCacheable")]
        public bool IsCacheable { get; set; }

        /// <summary>
        /// Expiry is an int that defaults to 0, and IsExpired is a separate stored flag that
        /// nothing here computes from Expiry.
        /// </summary>
        [ConfigXMLField("expiry")]
        public int Expiry { get; set; }

        [ConfigXMLField("isExpired")]
        public bool IsExpired { get; set; }

        [ConfigXMLField("unit")]
        public string Unit { get; set; }

        [ConfigXMLField("enum")]
        public string Enum { get; set; }

        [ConfigXMLField("isSort")]
        public bool IsSort { get; set; }

        [ConfigXMLField("isUploadable")]
        public bool IsUploadable { get; set; }

        [ConfigXMLField("isDownloadable")]
        public bool IsDownloadable { get; set; }

        [ConfigXMLField("uploadDownloadOrder")]
        public int UploadDownloadOrder { get; set; }

        [ConfigXMLField("isEditable")]
        public bool IsEditable { get; set; }

        [ConfigXMLField("status")]
        public string Status { get; set; }

        [ConfigXMLField("defaultValue")]
        public string DefaultValue { get; set; }

        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }
    }
    
    /// <summary>
    /// Holds enumeration items as Children and looks them up by value or by name; each child is
    /// cast to EnumItemDefinition as it is visited.
    /// </summary>
    [Serializable]
    public class EnumerationDefinition : ConfigurationElement
    { 
        /// <summary>
        /// Compares by text, so an int 3 and the string "3" both match an item whose Value is "3";
        /// the first match in child order wins.
        /// </summary>
        public EnumItemDefinition GetItemMatchingValue(object value)
        {
            // A null value matches nothing, so null is returned before any child is visited.
            if (value == null)
                return null;

            foreach (EnumItemDefinition itemDef in Children)
            {
                // Each visited item needs a non-null Value, since ToString is called on it.
                if (itemDef.Value.ToString() == value.ToString())
                    return itemDef;
            }
            return null;
        }

        /// <summary>
        /// Returns the numeric value of the first item whose Name equals name exactly; -1 means no
        /// name, no match, or an item whose value is "-1".
        /// </summary>
        public int GetItemValue(string name)
        {
            if (string.IsNullOrEmpty(name))
                return -1;

            foreach (EnumItemDefinition itemDef in Children)
            {
                if (itemDef.Name == name)
                    return Convert.ToInt32(itemDef.Value);
            }
            return -1;
        }

        /// <summary>
        /// Returns an item's Value or one of its properties as text; with no matching name the
        /// result is an empty string, never null.
        /// </summary>
        public object GetItemValue(string name, string property)
        {
           // Starts as the empty string, which is returned when no item has that name.
           string value = string.Empty;

            foreach (EnumItemDefinition itemDef in Children)
            {
                if (itemDef.Name == name)
                {
                    // Reflection looks for a public property with exactly this name on the item's
                    // runtime type; an empty or unknown property name leaves prop null.
                    System.Reflection.PropertyInfo prop = string.IsNullOrEmpty(property) ? null : itemDef.GetType().GetProperty(property);
                    // For property "ImageSource" this returns that property as text, with a null
                    // value giving ""; for property "" or "Nope" it returns the item's Value.
                    value = prop != null ? Convert.ToString(prop.GetValue(itemDef, null)) : itemDef.Value;
                    // Stops at the first item with the name, so a later item with the same name is
                    // never read.
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Finds the first item whose Name equals the text form of value; Guard checks the argument
        /// before the loop runs.
        /// </summary>
        public EnumItemDefinition GetItemMatchingName(object value)
        {
            Guard.ArgumentNotNull(value, "value");

            foreach (EnumItemDefinition itemDef in Children)
            {
                if (itemDef.Name == value.ToString())
                    return itemDef;
            }
            return null;
        }

        private string _rememberableItem = null;

        [ConfigXMLField("rememberableItem")]
        public string RememberableItem
        {
            get
            {
                return _rememberableItem;
            }
            set
            {
                _rememberableItem = value;
            }
        }
    }

    /// <summary>
    /// Holds items one level deeper than EnumerationDefinition: each child is a group whose own
    /// children are the items.
    /// </summary>
    [Serializable]
    public class ConditionalEnumerationDefinition : EnumerationDefinition
    {
        /// <summary>
        /// Hides the base method instead of overriding it, so a call made through an
        /// EnumerationDefinition reference runs the base version, which treats the groups as items.
        /// </summary>
        public new EnumItemDefinition GetItemMatchingValue(object value)
        {
            if (value == null)
                return null;

            // Searches groups in order, then items within each group; the first item whose Value
            // text matches wins, even if a later group holds the same value.
            foreach (EnumGroupDefinition enumGroupDefinition in Children)
            {
                foreach (EnumItemDefinition itemDef in enumGroupDefinition.Children)
                {
                    if (itemDef.Value.ToString() == value.ToString())
                        return itemDef;
                }
            }
            return null;
        }
    }

    [Serializable]
    public class EnumVariableDefinition : VariableDefinition
    {
        public EnumVariableDefinition()
        {
        }
    }

    [Serializable]
    public class ConditionalEnumVariableDefinition : VariableDefinition
    {
        public ConditionalEnumVariableDefinition()
        { }
    }

    [Serializable]
    public class SpecialEnumVariableDefinition : VariableDefinition
    {
        public SpecialEnumVariableDefinition()
        { }
    }

    /// <summary>
    /// A unit variable writes back on change by default, unlike a plain variable.
    /// </summary>
    [Serializable]
    public class UnitVariableDefinition : EnumVariableDefinition
    {
        public UnitVariableDefinition()
        {
		   // The base constructor runs first and sets UpdateOnWrite false; this assignment then
		   // makes it true.
		   UpdateOnWrite = true;
        }
    }


    [Serializable]
    public class SpecialUnitVariableDefinition : UnitVariableDefinition
    {
        public SpecialUnitVariableDefinition()
        {
		   // Sets UpdateOnWrite true once more after the UnitVariableDefinition constructor has
		   // done so.
		   UpdateOnWrite = true;
        }
    }

    [Serializable]
    public class FixedUnitVariableDefinition : VariableDefinition
    {
        public FixedUnitVariableDefinition()
        {
            // Replaces the Device source that the base constructor set with Application's name as
            // text.
            Source = VariableSourceEnum.Application.ToString();
        }
    }

    [Serializable]
    public class FeatureDefinition : ConfigurationElement
    {
        [ConfigXMLField("instanceType")]
        public string InstanceType { get; set; }
    }

    [Serializable]
    public class EnumItemDefinition : ConfigurationElement
    {
        private string _Value;

        [ConfigXMLField("prefixLabel")]
        public string PrefixLabel { get; set; }

        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }

        /// <summary>
        /// Starts the label prefix and delimiter as empty strings; Value, SpecialEnumName and
        /// AlternateName stay null until configured.
        /// </summary>
        public EnumItemDefinition()
        {
            PrefixLabel = string.Empty;
            Delimiter = string.Empty;
        }

        [ConfigXMLField("value")]
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }

        [ConfigXMLField("Delimiter")]
        public string Delimiter { get; set; }

        private string _specialEnumName = null;

        [ConfigXMLField("specialEnumName")]
        public string SpecialEnumName
        {
            get
            {
                return _specialEnumName;
            }
            set
            {
                _specialEnumName = value;
            }
        }

        [ConfigXMLField("alternateName")]
        public string AlternateName { get; set; }

        /// <summary>
        /// Visible has no initializer here, so an item counts as not visible unless configuration
        /// sets it true.
        /// </summary>
        [ConfigXMLField("visible")]
        public bool Visible { get; set; }


        [ConfigXMLField("imageSource")]
        public string ImageSource{get;set;}

        [ConfigXMLField("navigationWidget")]
        public string NavigationWidget { get; set; }
    }

    /// <summary>
    /// Describes a field of Length units at Index within a register; Size reports the field's
    /// length in bits.
    /// </summary>
    [Serializable]
    public class BitItemDefinition : ConfigurationElement
    {
        [ConfigXMLField("index")]
        public int Index { get; set; }

        [ConfigXMLField("length")]
        public int Length { get; set; }

        [ConfigXMLField("register")]
        public string Register { get; set; }

        /// <summary>
        /// Has no ConfigXMLField attribute, so this value is not mapped to any configuration
        /// attribute.
        /// </summary>
        public object Data { get; set; }
		        
		/// <summary>
		/// Equals Length here, so a bit item of Length 3 has Size 3.
		/// </summary>
		public virtual int Size { get { return Length; } }
    }
    
    [Serializable]
    public class StateItemDefinition : ConfigurationElement
    {
        [ConfigXMLField("enumValue")]
        public int EnumValue { get; set; }
    }

    [Serializable]
    public class ByteItemDefinition : BitItemDefinition
    {
        /// <summary>
        /// Counts bytes as 8 bits each: Length 2 gives Size 16.
        /// </summary>
        public override int Size { get { return Length * 8; } }
    }

    [Serializable]
    public class OperationDefinition : ConfigurationElement
    {
        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }
    }

    [Serializable]
    public class PopUpOperationDefinition : OperationDefinition
    {
        /// <summary>
        /// Type is set to the text "SOLRELIO.UI.PopupOperation, SOLRELIO", which has the form type
        /// name, then assembly name.
        /// </summary>
        public PopUpOperationDefinition()
        {
            Type = "SOLRELIO.UI.PopupOperation, SOLRELIO";
        }

        [ConfigXMLField("widget")]
        public string Widget { get; set; }
    }
    
    [Serializable]
    public class MethodOperationDefinition : OperationDefinition
    {
        /// <summary>
        /// Type is set to the method operation's type and assembly name, in the same form as the
        /// popup operation.
        /// </summary>
        public MethodOperationDefinition()
        {
            Type = "SOLRELIO.UI.MethodOperation, SOLRELIO";
        }

        [ConfigXMLField("widget")]
        public string Widget{get;set;}
    }

    [Serializable]
    public class ChannelDefinition : ConfigurationElement
    {
        [ConfigXMLField("providerType")]
        public string ProviderType { get; set; }

        [ConfigXMLField("deviceFinderType")]
        public string DeviceFinderType { get; set; }

        [ConfigXMLField("deviceFinderDataSourceConfigurationPath")]
        public string DeviceFinderDataSourceConfigurationPath { get; set; }
		
		[ConfigXMLField("deviceFinderDataSourceType")]
        public string DeviceFinderDataSourceType { get; set; }

        [ConfigXMLField("deviceConnectorType")]
        public string DeviceConnectorType { get; set; }
    }

    [Serializable]
    public class DataSourcesDefinition : ConfigurationElement
    {
    }

    [Serializable]
    public class DataSourceDefinition : ConfigurationElement
    {
        [ConfigXMLField("configurationPath")]
        public string ConfigurationPath { get; set; }

        [ConfigXMLField("configurationType")]
        public string ConfigurationType { get; set; }

        [ConfigXMLField("uniqueIdType")]
        public string UniqueIdType { get; set; }

        [ConfigXMLField("readDelay")]
        public int ReadDelay { get; set; }

        [ConfigXMLField("writeDelay")]
        public int WriteDelay { get; set; }

        [ConfigXMLField("retryDelay")]
        public int RetryDelay { get; set; }
    }

    [Serializable]
    public class ServerDeviceDefinition : ConfigurationElement
    {
        [ConfigXMLField("fdaConfigurationPath")]
        public string FDAConfigurationPath { get; set; }

        [ConfigXMLField("fdaConfigurationType")]
        public string FDAConfigurationType { get; set; }
    }

    [Serializable]
    public class ClientDeviceDefinition : ConfigurationElement
    {
        [ConfigXMLField("uiConfigurationPath")]
        public string UIConfigurationPath { get; set; }

        [ConfigXMLField("uiConfigurationType")]
        public string UIConfigurationType { get; set; }

        [ConfigXMLField("fdaConfigurationPath")]
        public string FDAConfigurationPath { get; set; }

        [ConfigXMLField("fdaConfigurationType")]
        public string FDAConfigurationType { get; set; }

        [ConfigXMLField("resourceDictionary")]
        public string ResourceDictionary { get; set; }

        [ConfigXMLField("theme")]
        public string Theme { get; set; }
    }

    /// <summary>
    /// Describes one device; its child elements named DataSources, ServerDevice and ClientDevice
    /// are exposed through typed accessors.
    /// </summary>
    [Serializable]
    public class DeviceDefinition : ConfigurationElement
    {
        public DeviceDefinition()
        {
            // A device counts as simulated unless configuration sets "simulation" to false.
            IsSimulation = true;
        }

        [ConfigXMLField("deviceType")]
        public string DeviceType { get; set; }

        [ConfigXMLField("simulation")]
        public bool IsSimulation { get; set; }

        [ConfigXMLField("minVersion")]
        public int MinVersion { get; set; }

        [ConfigXMLField("maxVersion")]
        public int MaxVersion { get; set; }

	    [ConfigXMLField("version")]
        public string Version { get; set; }

        [ConfigXMLField("vendorCode")]
        public string VendorCode { get; set; }

		[ConfigXMLField("deviceTypeCode")]
        public string DeviceTypeCode { get; set; }

		[ConfigXMLField("vendor")]
        public string Vendor { get; set; }

        [ConfigXMLField("serialNumber")]
        public string SerialNumber { get; set; }

		[ConfigXMLField("imagePath")]
		public string ImagePath { get; set; }

        /// <summary>
        /// Returns null when no child is named "DataSources", and also when that child is not a
        /// DataSourcesDefinition, because of the as cast.
        /// </summary>
        public DataSourcesDefinition DataSources
        {
            get
            {
                if (ContainsElement("DataSources"))
                    return GetElement("DataSources") as DataSourcesDefinition;

                return null;
            }
        }

        /// <summary>
        /// Looks up a data source in two steps: first the DataSources child, then the child with
        /// this name inside it.
        /// </summary>
        public DataSourceDefinition GetDataSource(string name)
        {
            // The name is checked with Guard before either lookup.
            Guard.ArgumentNotNullOrEmptyString(name, "name");

            DataSourcesDefinition dataSources = DataSources;
            // Returns null when there is no DataSources child or when it has no child with this
            // name, rather than throwing.
            if(dataSources != null && dataSources.ContainsElement(name))
                return dataSources.GetElement(name) as DataSourceDefinition;

            return null;
        }

        public ServerDeviceDefinition ServerDeviceDefinition
        {
            get
            {
                // Same pattern as DataSources: a missing child or one of another type gives null.
                if (ContainsElement("ServerDevice"))
                    return GetElement("ServerDevice") as ServerDeviceDefinition;

                return null;
            }
        }

        public ClientDeviceDefinition ClientDeviceDefinition
        {
            get
            {
                if (ContainsElement("ClientDevice"))
                    return GetElement("ClientDevice") as ClientDeviceDefinition;

                return null;
            }
        }
    }

    /// <summary>
    /// Holds a group's default entries as text; each one starts null until configured.
    /// </summary>
    [Serializable]
    public class GroupDefinition : ConfigurationElement
    {
        [ConfigXMLField("defaultPV1")]
        public string DefaultPV1 { get; set; }

        [ConfigXMLField("defaultPV2")]
        public string DefaultPV2 { get; set; }

        [ConfigXMLField("defaultPV3")]
        public string DefaultPV3 { get; set; }

        [ConfigXMLField("defaultRow2Column1PV")]
        public string DefaultRow2Column1PV { get; set; }

        [ConfigXMLField("defaultRow2Column2PV")]
        public string DefaultRow2Column2PV { get; set; }

        [ConfigXMLField("defaultRow2Column3PV")]
        public string DefaultRow2Column3PV { get; set; }

        [ConfigXMLField("defaultRow3Column1PV")]
        public string DefaultRow3Column1PV { get; set; }

        [ConfigXMLField("defaultRow3Column2PV")]
        public string DefaultRow3Column2PV { get; set; }

        [ConfigXMLField("defaultRow3Column3PV")]
        public string DefaultRow3Column3PV { get; set; }
    }
}
