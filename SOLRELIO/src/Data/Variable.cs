/*
 * Represents one named device variable. Initialize looks up its definition on the owning device
 * and wires in the unit variable and any related refresh variables; after that, UpdateValue
 * records each new reading. A reading that changes the stored reference puts the variable on the
 * device's change queue under a lock. FireValueChanged separately raises ValueChanged only when
 * the new and old values differ as text. The printable properties turn the raw value, enumeration
 * item or unit code into display text through the device's definitions and resource provider.
 * Dispose releases the objects the variable refers to; EnumVariable and UnitVariable also resolve
 * the enumeration during Initialize, while FixedVariable adds nothing.
 */
#region Using directives

using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Configuration;
using SOLRELIO.Delegates;
using System.Linq;
using System;
using System.Collections.Generic;
using SOLRELIO.Util;
#endregion

 
namespace SOLRELIO.Data
{
	public class Variable : IVariable, IDisposable, IPrintable
    {
        /// <summary>
        /// Backing delegate behind ValueChanged's add and remove; FireValueChanged invokes it, and
        /// Close drops every subscriber by setting it to null.
        /// </summary>
        private ValueChangedDelegate _ValueChanged;

        #region Properties (in alphabetical order)

        public IClientDevice Device 
        {
            get; 
            protected set;
        }

        public event ValueChangedDelegate ValueChanged
        {
            add 
            {
                _ValueChanged += value;
            }
            remove 
            {
                _ValueChanged -= value;
            }
        }

        /// <summary>
        /// The name of this variable (used to find the Definition by device)
        /// </summary>
        public string Name 
        { 
            get; 
            protected set;
        }

        /// <summary>
        /// The value from the last refresh of the device
        /// </summary>
        public object OldValue 
        { 
            get; 
            protected set;
        }

        /// <summary>
        /// The current value as last read from the device
        /// </summary>
        public object Value
        {
            get; 
            protected set;
        }

        public DateTime Updated
        {
            get; 
            protected set;
        }

        public VariableDefinition Definition
        {
            get;
            protected set;
        }

        /// <summary>
        /// The enumeration definition
        /// only valid if the Definition is an EnumVariableDefinition
        /// </summary>

        public EnumerationDefinition Enumeration 
        { 
            get;
            protected set;
        }

        /// <summary>
        /// The unit variable
        /// </summary>
        /// <remarks>
        /// This is only valid if VariableDefinition is any Variable but a Fixed Variable
        /// This will always be a UnitVariable
        /// </remarks>
        public IVariable Unit 
        {
            get;
            protected set;
        }

        /// <summary>
        /// Active Station variables
        /// </summary>
        public VariableCollection RefreshVariables
        {
            get;
            protected set;
        }

        public bool IsExpired
        {
            get;
            protected set;
        }

        public bool IsCacheable
        {
            get;
            protected set;
        }

        public SOLRELIO.Formatters.IFormatter Formatter 
        { 
            get; protected set; }
        public DateTime LastReadTimeStamp
        {
            get; 
            protected set;
        }

        /// <summary>
        /// Unsubscribes all handlers at once and leaves values and definition as they are, so a
        /// later FireValueChanged call raises nothing.
        /// </summary>
        public void Close()
        {
            _ValueChanged = null; 

        }
       #endregion (public variable)

        #region Methods (in alphabetical order)

        /// <summary>
        /// Cached unit code, with -1 meaning not yet known. Because GetUnitCode also returns -1
        /// when no unit value is found, the UnitCode getter keeps retrying the lookup until one is
        /// found.
        /// </summary>
        int _unitCode =-1;
        /// <summary>
        /// Only stores the name and device and creates an empty refresh collection. Definition,
        /// Unit and the rest stay null until Initialize runs, so Title, Text and Description return
        /// empty or error text before then.
        /// </summary>
        public Variable(string name, IClientDevice device)
        {
            this.Name = name;
            this.Device = device;
            RefreshVariables = new VariableCollection();
        }

        /// <summary>
        /// Initialize the ClientVarialbe from the VariableDefinition
        /// </summary>
        /// <remarks>
        /// This should only be called once per variable per device.  It will be called immediately after the
        /// Variable is created
        /// </remarks>
        public virtual void Initialize()
        {
            // Definition is resolved by Name. If the device has none, the method stops here, and
            // IsCacheable, IsExpired, Unit and RefreshVariables keep their defaults (false, false,
            // null, empty).
            Definition = Device.GetVariableDefinition(this.Name);
            if (Definition != null)
            {
                IsCacheable = Definition.IsCacheable;
                IsExpired = Definition.IsExpired;

                if (!string.IsNullOrEmpty(Definition.Unit))
                {
                    // Set only when the definition names a unit; the variable the device returns
                    // is stored as is.
                    Unit = Device.GetVariable(Definition.Unit);
                }

                if (Definition.Children != null)
                {
                    // GetType().Equals matches the exact type only, so a subclass of
                    // RelationalVariableCollectionDefinition is not picked up, and only the first
                    // match is used.
                    RelationalVariableCollectionDefinition definition = Definition.Children.Where(C => C.GetType().Equals(typeof(RelationalVariableCollectionDefinition))).FirstOrDefault() as RelationalVariableCollectionDefinition;
                    if (definition != null && definition.Children != null)
                    {
                        IVariable variable;
                        foreach (ConfigurationElement element in definition.Children)
                        {
                            if (element != null)
                            {
                                // The collection is keyed by Name, so two elements resolving to
                                // the same name make Add throw ArgumentException. A second
                                // Initialize call on the same variable would hit the same thing.
                                variable = Device.GetVariable(element.Name);
                                this.RefreshVariables.Add(variable);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update the value of the variable and fire the events if necessary
        /// </summary>
        public void UpdateValue(object value) 
        {
            // The old value is shifted before the new one lands, so OldValue always holds the
            // previous call's value even when nothing changed. Updated is stamped on every call.
            OldValue = Value;
            Value = value;
            Updated = DateTime.Now;

            // Both are object, so != compares references. Null to null counts as unchanged, but
            // two separately boxed 5s count as a change, as do two distinct string instances with
            // equal text.
            if (OldValue != Value )
            {
                // Moves only on this changed path, unlike Updated.
                LastReadTimeStamp = DateTime.Now;
                // Without a device, or when the device exposes no queue, the change is recorded
                // but never queued.
                Queue<IVariable> queue = Device != null ? Device.PublishChangeNotificationQueue : null;
                if (queue != null)
                {
                    // Locking on the queue instance serialises enqueues only against other code
                    // that locks the same instance.
                    lock (queue)
                        queue.Enqueue(this);
                }
            }
        }
        /// <summary>
        /// Raises the event only if there are subscribers and the text forms differ, with null read
        /// as empty text. For example, a boxed 5 replaced by another boxed 5 passes UpdateValue's
        /// test but stops here, and null replaced by an empty string also raises nothing.
        /// </summary>
        public void FireValueChanged()
        {
            if (_ValueChanged != null)
            {
                string value = Value == null ? string.Empty : Value.ToString();
                string oldValue = OldValue == null ? string.Empty : OldValue.ToString();

                if (!value.Equals(oldValue))
                {
                    // Handlers run synchronously on the calling thread; an exception from one
                    // stops the rest of the invocation list.
                    _ValueChanged(this, new ValueChangedEventArgs(Value, OldValue));
                }
            }
        }
        
        /// <summary>
        /// Forwards only valueResult.Value; a null valueResult throws a NullReferenceException
        /// here.
        /// </summary>
        public void UpdateValue(ItemValueResult valueResult)
        {
            this.UpdateValue(valueResult.Value);
        }

        #endregion (methods)
        #region Printable Interface methods
        public bool IsPrintable
        {
            get { return true; }
        }
        public String Title
        {
            get
            {
                if (Definition == null)
                    return string.Empty;
                return Definition.Label;
            }
            // Writes into the Definition object and needs Initialize to have found a definition;
            // with none it throws.
            set
            {
                Definition.Label = value;
            }
        }
        public String ItemName
        {
            get
            {
                if (Definition == null)
                    return string.Empty;
                return Definition.Name;
            }
            // Same precondition as Title's setter. It renames the definition, not the variable, so
            // Name and the collection key stay as they were.
            set
            {
                Definition.Name = value;
            }
        }
        
        /// <summary>
        /// For an enumeration definition, the item matching Value's text supplies a translated
        /// label. If the enumeration or item is missing, or the definition is not an enumeration,
        /// the raw Value text is used. For example, Value 3 with an item for "3" returns the
        /// resource string for that item's label.
        /// </summary>
        public string Text
        {
            get
            {
                string text = string.Empty;
                if (Value != null && Definition != null)
                {
                    if (Definition is EnumVariableDefinition)
                    {
                        // Fetched from the device on each read instead of using the Enumeration
                        // property, so this also works for a plain Variable whose definition is an
                        // enumeration.
                        EnumerationDefinition enumfile = this.Device.GetEnumeration(Definition.Enum);
                        if (enumfile != null)
                        {
                            EnumItemDefinition item = enumfile.GetItemMatchingValue(Value.ToString());
                            if (item != null)
                            {
                                text = this.Device.ResourceProvider.GetString(item.Label);
                                return text;
                            }
                        }
                    }
                    text = Value.ToString();
                }                
                return text ;
            }
        }

        /// <summary>
        /// A fixed unit translates the unit definition's Value. Otherwise the unit variable's value
        /// must parse as an int, or the result is empty text. Codes 255 and 253 take the special
        /// path: "Special" when no SpecialUnit is named, the special variable's value text when it
        /// has one, and empty text if that variable or its value is null. Any other code is looked
        /// up in the device configuration's unit text for this Name, then in the resource provider.
        /// Example: unit value "255" with no SpecialUnit gives "Special".
        /// </summary>
        public string UnitText
        {
            get
            {
                if(Definition !=null && !string.IsNullOrEmpty(Definition.Unit))
                {
                    VariableDefinition unitDefinition = Device.GetVariableDefinition(Definition.Unit);
                    if(unitDefinition !=null)
                    {
                            if (unitDefinition is FixedUnitVariableDefinition)
                            {
                                return this.Device.ResourceProvider.GetString(unitDefinition.Value);
                            }
                            else
                            {
                                IVariable variable = Device.GetOrCreateVariable(unitDefinition.Name);
                                if (variable == null || variable.Value == null)
                                    return string.Empty;
                                int enumValue = 0;
                                if(!int.TryParse(variable.Value.ToString(), out enumValue))
                                    return string.Empty;
                                // Reading UnitText refreshes the cached UnitCode as a side effect,
                                // replacing whatever GetUnitCode stored.
                                UnitCode = enumValue;
                                if (UnitCode == 255 || UnitCode == 253)
                                {
                                    if(string.IsNullOrEmpty(unitDefinition.SpecialUnit))
                                        return "Special";
                                    IVariable special =  Device.GetOrCreateVariable(unitDefinition.SpecialUnit);
                                     if (special != null && special.Value !=null)
                                     {
                                         return special.Value.ToString();
                                     }
                                }
                                else
                                {
                                    var unit = Device.FDADeviceConfiguration.GetUnitText(Name, UnitCode);
                                    return Device.ResourceProvider.GetString(unit);
                                }
                            }
                    }
                }
                    return string.Empty;
            }
        }
        public string Status
        {
            get
            {
                // Only a null Value counts as an error; any non-null value, including empty text,
                // reports ok.
                if (Value == null)
                    return "error";
                return "ok";
            }
        }
        
        public string Description
        {
            get
            {
                if (Definition == null)
                    return @"Error";
                return this.Device.ResourceProvider.GetString(Definition.Description);
            }
        }
        public int UnitCode
        {
            get
            {
                // A cached code is returned as is, so a later change of the unit variable is not
                // seen here until UnitText is read again.
                if(_unitCode !=-1)
                    {
                        return _unitCode;

                    }
                    _unitCode = GetUnitCode();
                    return _unitCode;
            }
          private set 
             {
                _unitCode = value;
             }
        }
        /// <summary>
        /// Unlike UnitText, it does not check that Definition.Unit is set before the lookup; only a
        /// non-null unit definition yields text.
        /// </summary>
        public string UnitDescription
        {
            get
            {
                if (Definition == null)
                    return "";
                VariableDefinition unitDefinition = Device.GetVariableDefinition(Definition.Unit);
                if (unitDefinition != null)
                {
                    return this.Device.ResourceProvider.GetString(unitDefinition.Description);
                }
                return "";
            }
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// Needs a non-null Definition, or it throws. Returns -1 when no unit is named, the unit is
        /// fixed, or the unit variable or its value is missing. Convert.ToInt32 turns a boxed 12 or
        /// the text "12" into 12, but throws on non-numeric text, where UnitText's TryParse would
        /// return empty text instead.
        /// </summary>
        private int GetUnitCode()
        {
            int unitCode = -1;
            if (!string.IsNullOrEmpty(this.Definition.Unit))
            {
                VariableDefinition unitDefinition = Device.GetVariableDefinition(Definition.Unit);
                if (unitDefinition != null)
                {
                    if (!(unitDefinition is FixedUnitVariableDefinition))
                    {
                        IVariable variable = Device.GetOrCreateVariable(unitDefinition.Name);
                        if (variable != null && variable.Value != null)
                        {
                            unitCode = Convert.ToInt32(variable.Value);

                        }
                    }
                }
            }
            return unitCode;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run a finalizer for this object, since cleanup has already
            // been done.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With true, disposes and nulls each held object, so a repeated Dispose finds nothing left
        /// to release; with false it does nothing. Unit and every variable in RefreshVariables are
        /// disposed too. Afterwards Definition is null, so Title, Text and Description fall back to
        /// their empty or error text.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Definition != null)
                {
                    Definition.Dispose();
                    Definition = null;
                }

                if (Enumeration != null)
                {
                    Enumeration.Dispose();
                    Enumeration = null;

                }

                if (Unit != null)
                {
                    Unit.Dispose();
                    Unit = null;
                }

                if (RefreshVariables != null)
                {
                    RefreshVariables.Dispose();
                    RefreshVariables = null;
                }
                if (Formatter != null)
                {
                    Formatter.Dispose();
                    Formatter = null;
                }
            }
        }
        #endregion
    }
    public class EnumVariable : Variable
    {
        public EnumVariable(string name, IClientDevice device) : base(name, device)
        {
 
        }

        /// <summary>
        /// Runs the base lookup first because it needs Definition; Enumeration is set only when the
        /// definition names one.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
 
            if (Definition != null && !string.IsNullOrEmpty(Definition.Enum))
            {
                Enumeration = Device.GetEnumeration(Definition.Enum);
            }
        }

         
    }
    /// <summary>
    /// Adds no behaviour; it differs from Variable only in type.
    /// </summary>
    public class FixedVariable : Variable 
    {
        public FixedVariable(string name, IClientDevice device)
            : base(name, device)
        { 
        }
    }
    /// <summary>
    /// Inherits EnumVariable's initialisation, so a unit variable also resolves its enumeration.
    /// </summary>
    public class UnitVariable : EnumVariable
    {
        public UnitVariable(string name, IClientDevice device)
            : base(name, device)
        {
        }

    }
}
