/*
 * Shows a live device value on a circular dial (GuageText) whose range is either fixed by the
 * gauge definition ("Static") or read from two other live items named in the variable definition
 * ("Dynamic"). Initialize reads the GaugeControlDefinition, binds the data item and stores the
 * gauge type. The Loaded handler then applies the type-specific limits and the optimal-range
 * colours. Each new device value reaches ValueChanged through OnDataItemRead. For Dynamic gauges,
 * changes to the limit items re-run SetGuageType on the UI thread, and SetLimits re-pushes the
 * current value so the pointer is redrawn against the new scale.
 */
using SOLRELIO.Device;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace SOLRELIO.Controls
{
    public partial class Guage : DataControl
    {
        //DependancyProperties
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Guage));
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Current dial limits, written only by SetLimits and SetMinimumGaugeRange, which copy them
        /// straight into GuageText.MinValue and MaxValue.
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register("MinimumValue", typeof(float), typeof(Guage), new UIPropertyMetadata());
        public float MinimumValue
        {
            get { return (float)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }
        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue", typeof(float), typeof(Guage), new UIPropertyMetadata());
        public float MaximumValue
        {
            get { return (float)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }
        /// <summary>
        /// Optimal range bounds parsed from the definition's OptimalRangeLow/OptimalRangeHigh
        /// strings in SetOptimalRanges; they stay unchanged when those strings are empty or fail to
        /// parse.
        /// </summary>
        public static readonly DependencyProperty OptimalRangeMinValueProperty = DependencyProperty.Register("OptimalRangeMinValue", typeof(float), typeof(Guage), new UIPropertyMetadata());
        public float OptimalRangeMinValue
        {
            get { return (float)GetValue(OptimalRangeMinValueProperty); }
            set { SetValue(OptimalRangeMinValueProperty, value); }
        }
        public static readonly DependencyProperty OptimalRangeMaxValueProperty = DependencyProperty.Register("OptimalRangeMaxValue", typeof(float), typeof(Guage), new UIPropertyMetadata());
        public float OptimalRangeMaxValue
        {
            get { return (float)GetValue(OptimalRangeMaxValueProperty); }
            set { SetValue(OptimalRangeMaxValueProperty, value); }
        }

        /// <summary>
        /// Set in Initialize from the definition and read by the Loaded handler and both
        /// limit-change handlers; only the exact, case-sensitive strings "Static" and "Dynamic"
        /// select any behaviour in SetGuageType.
        /// </summary>
        private string _GaugeType = "";
        private string _SubscriptionName = "";
        /// <summary>
        /// Names of the live items holding the dynamic lower and upper limits, taken from the
        /// variable definition each time the Dynamic case runs.
        /// </summary>
        private string _LowerLimitItemName = "";
        private string _UpperLimitItemName = "";
        /// <summary>
        /// Last limits applied by the Dynamic case; both start at 0, so the first valid pair such
        /// as 10 and 90 always differs and gets applied, while a repeat of 10 and 90 is skipped
        /// without rescaling.
        /// </summary>
        float _OldLowerLimit = 0;
        float _OldUpperLimit = 0;

        #region CONTROL CONSTRUCTOR/EVENT HANDLER/EVENT REGISTRATION
        /// <summary>
        /// Calling Initialize Component for Guage .xaml startup point
        /// </summary>
        public Guage()
        {
            InitializeComponent(); //Gauge .xaml startup point

            // Limits and colours are applied on Loaded rather than here because Definition and the
            // data item are only set later, in Initialize; WPF can raise Loaded again if the
            // control is re-added to the visual tree, which simply re-applies them.
            this.Loaded += new RoutedEventHandler(GuageControl_Loaded);
            


        }


        /// <summary>
        /// Event handler for GuageControl Loaded event
        /// Make appropriate Call for Static/dynamic/nograph Guage
        /// </summary>
       /// <param name="sender"></param>
        /// <param name="e"></param>
        void GuageControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs for both Static and Dynamic, so it re-applies the limits after Initialize has
            // reset the dial to 0–100 through SetMinimumGaugeRange.
            SetGuageType(_GaugeType); ;
            SetOptimalRanges();
           // Makes the control its own binding source.
           this.DataContext = this;
        }

        #endregion  // CONTROL CONSTRUCTOR/EVENT HANDLER/EVENT REGISTRATION

        #region OVERRIDE METHODS
        protected override void OnDataItemRead()
        {


            // Nothing is drawn when there is no item or no device value yet; the error is logged
            // and the pointer keeps its last position.
            if ((DataItem == null) || (DataItem.DeviceValue == null))
            {
                _Log.Error("Guage:: DataItemHasChanged :DataItem changed event failed. DataItem is Null");
                return;
            }
            // A boxed double NaN equals Double.NaN under Double.Equals, so an unavailable reading
            // is passed to the dial as NaN directly instead of going through the float parse in
            // ValueChanged.
            if (DataItem.DeviceValue.Equals(Double.NaN))
            {
                if (this.Dispatcher.CheckAccess())
                    GuageText.CurrentValue = Double.NaN;
                else
                    this.Dispatcher.Invoke(new Action(() => { GuageText.CurrentValue = Double.NaN; }));
                return;
            }
            ValueChanged(DataItem.DeviceValue);
        }

        #endregion // END OVERRIDE METHODS
        /// <summary>
        /// Updates the gauge with a new data item value
        /// Used for Rendering the pointer of Plain Gauge
        /// </summary>
        /// <param name="newValue"></param>
        public void ValueChanged(Object newValue)
        {
            // A null newValue skips parsing and leaves _NewValue at 0, so the pointer moves to
            // zero.
            float _NewValue =0;
            // The value is parsed from its ToString text with the current culture, e.g. the string
            // "12.5" becomes 12.5f; text that fails to parse is logged and the dial is left
            // unchanged.
            if (newValue != null)
                if (!float.TryParse(newValue.ToString(), out _NewValue))
                {
                    _Log.Error("Guage::ValueChanged: DataItem changed event failed. Value " + newValue + " is not able to convert to float type");

                    return;
                }

            // GuageText may only be touched on the dispatcher's thread, so device callbacks from
            // other threads are marshalled.
            if (this.Dispatcher.CheckAccess())
            {
                GuageText.CurrentValue = _NewValue;
                GuageText.UpdateLayout();
            }
            else
            {
                // Dispatcher.Invoke is synchronous, so the calling thread waits until the pointer
                // has been set and laid out.
                this.Dispatcher.Invoke(new Action(() =>
               {

                   GuageText.CurrentValue = _NewValue;
                   GuageText.UpdateLayout();

               }));
            }
           
            this.Dispatcher.Invoke(new Action(() =>
            {
               //if the new value equals the current value gauge pointer does not trigger animate
                GuageText.CurrentValue = (_NewValue != GuageText.CurrentValue) & (_NewValue!=0) ? GuageText.CurrentValue : (GuageText.CurrentValue += 0.00001);
                

                 // A second layout pass follows the adjustment above: when the new value is zero
                 // or equals the current one, the current value is raised by 0.00001 (42 becomes
                 // 42.00001); otherwise it is reassigned as it is.
                 GuageText.UpdateLayout();
            }));
        }

        #region CONTROL DEFINITIONS - INITIALIZE / SET GUAGE TYPE / SETMINIMUM GUAGE RANGE / SETLIMITS / SETOPTIMAL RANGE

        #region OVERRIDE METHODS
        /// <summary>
        /// To Method to Operationalize all the properties assigned in Definitions
        /// StaticLimit
        /// Dynamic Limit
        /// No Graph
        /// OptimalRanges
        /// 
        /// </summary>
        public override void Initialize()
        {
            // The base class runs first, so Definition, Controller and the logger are in place
            // before this method reads them.
            base.Initialize();

            if (Definition == null)
            {
                _Log.Error("Guage::Initialize: Failed to initialize. Definition is Null");
                return;
            }
            //Type Cast
           GaugeControlDefinition controlDefinition = Definition as GaugeControlDefinition;
            // A definition of any other type stops initialization here, leaving the dial unbound
            // and unranged.
            if(controlDefinition == null)
            {
                _Log.Error("Guage::Initialize: Failed to typecast Control Definition as Gauge Control Definition. Gauge Control Definition is Null");
                return;
            }
            
            GuageText.IsWaitingForCallback = false;
            // The data item must be bound before the gauge type is handled, because both
            // SetGuageType cases look up the variable definition by DataItem.Name.
            SetDataItem(Definition.DataItem);
            UpdateText();
            _GaugeType = (Definition as GaugeControlDefinition).GuageType;

            SetMargin(controlDefinition);
            SetHorizontalAlignment(controlDefinition.HorizontalAlignment);

            // Only Static limits can be applied this early, since they come from the definition
            // alone; Dynamic limits depend on other live items and are applied from the Loaded
            // handler and the limit-change handlers.
            if (_GaugeType == "Static")
            {
                SetGuageType(_GaugeType);
            }
            else
            {
                //Do Nothing
            }
            // Runs for every gauge type, so the dial shows 0–100 until the Loaded handler applies
            // the configured limits.
            SetMinimumGaugeRange();

            SetOptimalRanges();
            this.DataContext = this;
        }
        #endregion

        /// <summary>
        /// Setting Guage Type based on different cases
        /// If No Graph then minimum values are set
        /// IF static then set default limit values considers
        /// If Dynamic then invokes againcalls SetGuageTYpe again with range
        /// </summary>
        /// <param name="guageType"></param>
        private void SetGuageType(string guageType)
        {
            // An empty type and any string other than "Static" or "Dynamic" change nothing,
            // leaving the current range in place.
            if (!string.IsNullOrEmpty(guageType))
            {
                switch (guageType)
                {
                    // Static limits are text in the definition; if either fails to parse, the
                    // method returns before SetLimits, so the dial keeps its previous range.
                    case "Static":
                        {
                            //get the variable definition
                            float upperLimit = 0; float lowerLimit = 0;

                            //Type Cast
                            if (Definition != null && !float.TryParse((Definition as GaugeControlDefinition).LowerLimit, out lowerLimit))
                            {
                                _Log.Debug("Guage::SetGuageType: Failed to set Gauge limit. Gauge Definition " + Definition.DataItem + " lowerlimit value is not able to convert to float type");
                                return;
                            }
                            
                            //Type Cast
                            if (Definition != null && !float.TryParse((Definition as GaugeControlDefinition).UpperLimit, out upperLimit))
                            {
                                _Log.Debug("Guage::SetGuageType: Failed to set Gauge limit. Gauge Definition " + Definition.DataItem + " upperlimit value is not able to convert to float type");
                                return;
                            }

                            // The variable definition is not used further in this case, but a
                            // missing one still stops the limits from being applied.
                            if (Controller.Device.GetVariableDefinition(this.DataItem.Name) == null)
                            {
                                _Log.Error("Guage::SetGuageType : Failed to get variable definition for variable "+ this.DataItem.Name +". Variable definition is Null");
                                return;
                            }

                            if (Definition.FormatString != null && Definition.FormatString != "")
                            {
                                GuageText.Formatter = Definition.FormatString;
                            }
                            else
                            {
                                //Do Nothing
                            }
                            // SetLimits also re-pushes the current device value and rescales the
                            // dial.
                            SetLimits(lowerLimit, upperLimit);

                            break;
                        }
                    // Clearing IsFixedLimit tells the dial that its range can move at run time.
                    case "Dynamic":
                        {
                            //user selected Dynamic- DynamicGraph
                            GuageText.IsFixedLimit = false;
                            
                            if (Controller == null || Controller.Device == null)
                            {
                                _Log.Error("Guage::SetGuageType : Failed to set the Gauge limit for variable "+ this.DataItem.Name +". Controller or Device is Null");
                                return;
                            }
                            SOLRELIO.Common.VariableDefinition varDefinition = Controller.Device.GetVariableDefinition(this.DataItem.Name);
                            if (varDefinition == null)
                            {
                                _Log.Error("Guage::SetGuageType : Failed to get variable definition for variable " + this.DataItem.Name + ". Variable definition is Null");
                                return;
                            }
                            // The variable definition stores the names of the limit items, not the
                            // limit values themselves; the values are then fetched from the
                            // controller by those names.
                            _LowerLimitItemName = varDefinition.LowerLimit;
                            _UpperLimitItemName = varDefinition.UpperLimit;

                            var lowerData = Controller.GetItem(_LowerLimitItemName) as DataItem;
                            var upperData = Controller.GetItem(_UpperLimitItemName) as DataItem;

                            // If either limit item is missing or has no value yet, nothing
                            // changes; a later Value notification from the limit items runs this
                            // case again.
                            if (lowerData != null && upperData != null)
                            {
                                object lowerLimit = lowerData.Value;
                                object upperLimit = upperData.Value;

                                if (lowerLimit != null && upperLimit != null)
                                {
                                    float minLimit, maxLimit; minLimit = 0; maxLimit = 0;

                                    //Type Cast
                                    if (!float.TryParse(lowerLimit.ToString(), out minLimit))
                                    {
                                        _Log.Error("Guage::SetGuageType: Failed to set the Gauge limit. Gauge Definition "
                                            + Definition.DataItem + " lowerlimit value " + lowerLimit +" is not able to convert to float type");
                                        return;
                                    }
                                    //Type Cast
                                    if (!float.TryParse(upperLimit.ToString(), out maxLimit))
                                    {
                                        _Log.Error("Guage::SetGuageType: Failed to set the Gauge limit. Gauge Definition "
                                            + Definition.DataItem + " upperlimit value " + upperLimit +" is not able to convert to float type");
                                        return;
                                    }
                                    
                                    // The double copies are used only to check the order and the
                                    // bounds of the limits before any float limits are applied.
                                    double lower, upper; lower = 0; upper = 0;

                                    //Type Cast
                                    if (!double.TryParse(lowerLimit.ToString(), out lower))
                                    {
                                        _Log.Error("Guage::SetGuageType: Failed to set the Gauge limit. Gauge Definition " 
                                            + Definition.DataItem + " lowerlimit value " + lowerLimit +" is not able to convert to double type");
                                        return;
                                    }
                                    //Type Cast
                                    if (!double.TryParse(upperLimit.ToString(), out upper))
                                    {
                                        _Log.Error("Guage::SetGuageType: Failed to set the Gauge limit. Gauge Definition "
                                            + Definition.DataItem + " upperlimit value " + upperLimit +" is not able to convert to double type");
                                        return;
                                    }

                                    if (Definition.FormatString != null && Definition.FormatString != "")
                                    {
                                        GuageText.Formatter = Definition.FormatString;
                                    }
                                    else
                                    {
                                        //Do Nothing
                                    }
                                    
                                    // Limits that are reversed, equal or infinite fall back to
                                    // 0–100, e.g. lower 50 and upper 20 gives a 0–100 dial;
                                    // _OldLowerLimit and _OldUpperLimit are cleared so the next
                                    // valid pair is always applied.
                                    if (lower >= upper || Double.IsInfinity(lower) || Double.IsInfinity(upper))
                                    {
                                        _OldLowerLimit = float.NaN;
                                        _OldUpperLimit = float.NaN;
                                        SetMinimumGaugeRange();
                                        break;
                                    }

                                    if (lowerLimit != null && upperLimit != null)
                                    {
                                        //Type Cast
                                        if (!float.TryParse(lowerLimit.ToString(), out minLimit))
                                        {
                                             _Log.Error("Guage::SetGuageType: Failed to set the Gauge limit. Gauge Definition "
                                            + Definition.DataItem + " lowerlimit value " + minLimit +" is not able to convert to float type");
                                        return;
                                        }
                                        //Type Cast
                                        if (!float.TryParse(upperLimit.ToString(), out maxLimit))
                                        {
                                             _Log.Error("Guage::SetGuageType: Failed to set the Gauge limit. Gauge Definition "
                                            + Definition.DataItem + " upperlimit value " + maxLimit +" is not able to convert to float type");
                                        return;
                                        }
                                        // Only a real change rescales the dial, so repeated Value
                                        // notifications carrying the same limits cause no redraw.
                                        if (_OldLowerLimit != minLimit || _OldUpperLimit != maxLimit)
                                        {
                                            _OldLowerLimit = minLimit;
                                            _OldUpperLimit = maxLimit;
                                            SetLimits(minLimit, maxLimit);
                                            // The flag is raised before SetGuageScale so the dial
                                            // applies the new scale.
                                            GuageText._CanApplyScale = true;
                                            GuageText.SetGuageScale();
                                        }
                                    }
                                }
                            }
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Sets the Minimum Range
        /// Calls when IsInfinity or the value of min and max value are not proper
        /// </summary>
        private void SetMinimumGaugeRange()
        {
            // Fixed fallback range used on initialization and whenever the dynamic limits are
            // unusable; the flag is set so the dial rescales.
            MinimumValue = 0;
            MaximumValue = 100;
            GuageText.MinValue = MinimumValue;
            GuageText.MaxValue = MaximumValue;
            GuageText._CanApplyScale = true;
            GuageText.SetGuageScale();
        }
        /// <summary>
        /// Setting range to Gauge
        /// </summary>
        /// <param name="lowerLimit"></param>
        /// <param name="upperLimit"></param>
        public void SetLimits(float lowerLimit, float upperLimit)
        {
            // The limits are taken as given, with no check that the lower one is below the upper
            // one; only the Dynamic case checks order and infinity before calling here.
            MinimumValue = lowerLimit;
            MaximumValue = upperLimit;
            GuageText.MinValue = MinimumValue;
            GuageText.MaxValue = MaximumValue;

            //if data item has a new value then update the gauge value.
            if (DataItem != null && DataItem.DeviceValue != null )
            {
                // The current reading is pushed again so the pointer is repositioned against the
                // new range rather than left at its old angle.
                ValueChanged(DataItem.DeviceValue);
            }
            GuageText.SetGuageScale();
        }
        
        /// <summary>
        /// Setting Optimal Range for Gauge if available in definitions based on Limit
        /// Else Black Color will be set for Optimal color
        /// </summary>
        private void SetOptimalRanges()
        {
            // Colour scheme: green inside the optimal range, red below it, yellow above it when a
            // high bound exists, and white dial text; with no low bound every colour becomes
            // black.
            if (Definition != null && !string.IsNullOrEmpty((Definition as GaugeControlDefinition).OptimalRangeLow))
            {
                GuageText.OptimalRangeColor = Colors.Green;
                GuageText.BelowOptimalRangeColor = Colors.Red;
                GuageText.DialTextColor = Colors.White;

                float optimalLowValue; optimalLowValue = 0;

                //Type Cast
                if (!float.TryParse((Definition as GaugeControlDefinition).OptimalRangeLow, out optimalLowValue))
                {
                    _Log.Error("Guage::SetOptimalRanges: Failed to set Optimal Range. Gauge Definition " 
                        + Definition.DataItem + " lower optimal range value is not able to convert to float type");
                    // The colours above are already applied when parsing fails, so a bad low bound
                    // leaves the coloured scheme with the previous OptimalRangeMinValue.
                    return;
                }
                OptimalRangeMinValue = optimalLowValue;

                // A low bound without a high bound gives a one-sided range whose upper part is
                // drawn black.
                if (!String.IsNullOrEmpty((Definition as GaugeControlDefinition).OptimalRangeHigh))
                {
                    GuageText.AboveOptimalRangeColor = Colors.Yellow;

                    float optimalHigh; optimalHigh = 0;

                    //Type Cast
                    if (!float.TryParse((Definition as GaugeControlDefinition).OptimalRangeHigh, out optimalHigh))
                    {
                        _Log.Error("Guage::SetOptimalRanges: Failed to set Optimal Range. Gauge Definition " 
                            + Definition.DataItem + " higher optimal range value is not able to convert to float type");
                        return;
                    }
                    OptimalRangeMaxValue = optimalHigh;
                }
                else
                {
                    GuageText.AboveOptimalRangeColor = Colors.Black;
                }
            }
            else
            {
                // The chained assignment gives all four colours the same black value.
                GuageText.BelowOptimalRangeColor = GuageText.AboveOptimalRangeColor = GuageText.OptimalRangeColor = GuageText.DialTextColor = Colors.Black;
            }
        }

        #endregion
        /// <summary>
        /// Calls method  Dispose  and if the Control is disposable
        /// Removes Loaded event handler attached to the gauge control 
        /// </summary>
        /// <param name="isDisposable"></param>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable == true)
            {
                // Removing a new delegate for the same method on the same instance detaches the
                // handler added in the constructor, because delegates compare equal by target and
                // method.
                this.Loaded -= new RoutedEventHandler(GuageControl_Loaded);
            }
           
            base.Dispose(isDisposable);
        }
        /// <summary>
        /// Calls method to reset LowerLimitItemProperty based on value property changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void LowerLimitDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications for other properties of the limit item are ignored.
            if (e.PropertyName == "Value")
            {
                // The base handler runs first, before the dial limits are re-read.
                base.LowerLimitDataItemPropertyChanged(sender, e);
                // Static gauges ignore limit items, since their limits come only from the
                // definition.
                if (_GaugeType == "Dynamic")
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        SetGuageType(_GaugeType);
                    }
                    else
                    {
                        // Invoke blocks the notifying thread until the limits have been re-applied
                        // on the UI thread.
                        this.Dispatcher.Invoke(new Action(() =>
                        {

                            SetGuageType(_GaugeType);

                        }));
                    }
                }
            }
        }
        /// <summary>
        /// Calls method to resel upperlimit item based on value property changed
        /// based on dispatcher thread check
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void UpperLimitDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Mirrors the lower-limit handler: only "Value" changes matter, the base handler runs
            // first, and only Dynamic gauges re-read their limits on the UI thread.
            if (e.PropertyName == "Value")
            {
                base.UpperLimitDataItemPropertyChanged(sender, e);
                if (_GaugeType == "Dynamic")
                {
                    if (this.Dispatcher.CheckAccess())
                    {
                        SetGuageType(_GaugeType);
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {

                            SetGuageType(_GaugeType);

                        }));
                    }
                }
            }
        }
        
        private void GuageDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Copies the data item from the parent Guage when the inner dial's DataContext is set
            // to one; any other sender or context is ignored.
            CircularGaugeControl gauge = sender as CircularGaugeControl;
            if (gauge != null)
            {
                Guage parentGauge = gauge.DataContext as Guage;
             if (parentGauge != null)
             {
                DataItem = parentGauge.DataItem;
             }
            }
           }
    }
      
}
