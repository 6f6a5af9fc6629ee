/*
 * Binds a vertical-tank linearization panel to six device data items (H1–H4, D and Fh) and filters
 * what the user types into its text boxes. Initialize checks the device, package and definition.
 * SetTankVariables then resolves each configured item name through the Controller, stores the item
 * with its localized description and subscribes to its PropertyChanged, and the control becomes
 * its own DataContext so the XAML can bind to these properties. All boxes share OnTextChanged,
 * which reverts a rejected edit to the last accepted text kept in _OldDataItemValue; focus
 * handlers seed saved values on entry and round the value on exit, and the Fh box has its own pair
 * with a 50–100 range. Dispose unsubscribes and disposes each item that was created.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SOLRELIO.Util;
using SOLRELIO.Device;
using SysDebugger = System.Diagnostics.Debugger;
using System.Text.RegularExpressions;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// This class defines the behavior of the Vertical tank Linearization control 
    /// </summary>
    public partial class VerticalTankLinearizationControl : DataControl
    {
        /// <summary>
        /// Null until SetH1Item resolves an item, and set back to null in Dispose; the other item
        /// fields below follow the same life cycle.
        /// </summary>
        private DataItem _H1DataItem;
        /// <summary>
        /// Gets the H1 data item
        /// </summary>
        public DataItem H1DataItem
        {
            get
            {
                return this._H1DataItem;
            }
            // The setter raises PropertyChanged so a binding made before the item is assigned
            // still picks it up.
            protected set
            {
                this._H1DataItem = value;
                this.OnPropertyChanged("H1DataItem");
            }
        }
        /// <summary>
        /// Gets or sets the H1 linearize description
        /// </summary> 
        public string H1Description { get; set; }

        /// <summary>
        /// Holds the H2 item assigned by SetH2Item, or null when the definition names none.
        /// </summary>
        private DataItem _H2DataItem;
        /// <summary>
        /// Gets the H2 data item
        /// </summary>
        public DataItem H2DataItem
        {
            get
            {
                return this._H2DataItem;
            }
            protected set
            {
                this._H2DataItem = value;
                this.OnPropertyChanged("H2DataItem");
            }
        }
        /// <summary>
        /// Gets or sets the H2 linearize description
        /// </summary> 
        public string H2Description { get; set; }

        /// <summary>
        /// Holds the H3 item assigned by SetH3Item, or null when the definition names none.
        /// </summary>
        private DataItem _H3DataItem;
        /// <summary>
        /// Gets the H3 data item
        /// </summary>
        public DataItem H3DataItem
        {
            get
            {
                return this._H3DataItem;
            }
            protected set
            {
                this._H3DataItem = value;
                this.OnPropertyChanged("H3DataItem");
            }
        }
        /// <summary>
        /// Gets or sets the H3 linearize description
        /// </summary> 
        public string H3Description { get; set; }

        /// <summary>
        /// Holds the H4 item assigned by SetH4Item, or null when the definition names none.
        /// </summary>
        private DataItem _H4DataItem;
        /// <summary>
        /// Gets the H4 data item
        /// </summary>
        public DataItem H4DataItem
        {
            get
            {
                return this._H4DataItem;
            }
            protected set
            {
                this._H4DataItem = value;
                this.OnPropertyChanged("H4DataItem");
            }
        }
        /// <summary>
        /// Gets or sets the H4 linearize description
        /// </summary> 
        public string H4Description { get; set; }

        /// <summary>
        /// Holds the D item assigned by DItem, or null when the definition names none.
        /// </summary>
        private DataItem _DDataItem;
        /// <summary>
        /// Gets the D data item
        /// </summary>
        public DataItem DDataItem
        {
            get
            {
                return this._DDataItem;
            }
            protected set
            {
                this._DDataItem = value;
                this.OnPropertyChanged("DDataItem");
            }
        }
        /// <summary>
        /// Gets or sets the D linearize description
        /// </summary> 
        public string DDescription { get; set; }

        /// <summary>
        /// Holds the Fh item assigned by FhItem; its text box is the one with the 50–100 range
        /// check.
        /// </summary>
        private DataItem _FhDataItem;
        /// <summary>
        /// Gets the Fh data item
        /// </summary>
        public DataItem FhDataItem
        {
            get
            {
                return this._FhDataItem;
            }
            protected set
            {
                this._FhDataItem = value;
                this.OnPropertyChanged("FhDataItem");
            }
        }
        /// <summary>
        /// Gets or sets the Fh linearize description
        /// </summary> 
        public string FhDescription { get; set; }

        /// <summary>
        /// Written by SetTankImage, which first sets it to null, so a failed load leaves no earlier
        /// picture showing.
        /// </summary>
        private ImageSource _Icon;
        /// <summary>
        /// Gets or sets the Icon
        /// </summary> 
        public ImageSource Icon
        {
            get
            {
                return this._Icon;
            }
            set
            {
                this._Icon = value;
                this.OnPropertyChanged("Icon");
            }
        }

        /// Variables to store old values of textbox controls
        private string _OldDataItemValue = string.Empty;
        /// <summary>
        /// _OldDataItemValue is one field shared by every box that uses OnTextChanged and holds the
        /// last accepted text; _PreviousDataItemValue holds a box's text when it got focus and is
        /// restored if the box is left empty.
        /// </summary>
        private string _PreviousDataItemValue = string.Empty;
        /// <summary>
        /// Text of the Fh box when it got focus, restored when the value typed there is empty or
        /// outside 50–100.
        /// </summary>
        private string _OldFhDataItemValue = string.Empty;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public VerticalTankLinearizationControl()
        {
            // Loads the XAML layout and hooks up the text-box event handlers declared in it.
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the control.
        /// Use this function for specialized initialization in derived classes.
        /// Note - Initialize() shouldnt construct any native data items or user interface
        /// elements other than what have been defined in the source XAML files.
        /// That functionality should be done in CreateContent().
        /// </summary>
        public override void Initialize()
        {     
            base.Initialize();

            // When any of these is null nothing below runs, so no data items are created and
            // DataContext is never set.
            if (this.Device == null || this.Device.Package == null || this.Definition == null)
            {
                Logger.Error("VerticalTankLinearizationControl :: Initialize : Failed to initialize. Device or Definition is Null");
                return;
            }
            if (this.DataItem != null)
            {
                this.DataItem.PropertyChanged += OnDataItemPropertyChanged;
            }
            this.Enabled = this.Definition.Enabled;
            this.SetMargin(this.Definition);
            this.ApplyControlState();
            // Only a TankLinearizationDefinition carries the item names; any other definition type
            // stops here, after the enabled state, margin and control state have been applied.
            var tankLinearizationDefinition = this.Definition as TankLinearizationDefinition;
            if (tankLinearizationDefinition == null)
            {
                Logger.Debug("VerticalTankLinearizationControl :: Initialize : Failed to get TankLinearizationDefinition. TankLinearizationDefinition is Null");
                return;
            }
            this.SetTankVariables(tankLinearizationDefinition);
            // Set last because the description properties raise no change notification, so they
            // must hold their values before bindings first read them.
            this.DataContext = this;
        }

        /// <summary>
        /// Each item name is optional; a null or empty name leaves the matching property null, and
        /// the box bound to it has nothing to show.
        /// </summary>
        private void SetTankVariables(TankLinearizationDefinition tankLinearizationDefinition)
        {
            if (!string.IsNullOrEmpty(tankLinearizationDefinition.H1Item))
            {
                SetH1Item(tankLinearizationDefinition.H1Item);
            }

            if (!string.IsNullOrEmpty(tankLinearizationDefinition.H2Item))
            {
                SetH2Item(tankLinearizationDefinition.H2Item);
            }

            if (!string.IsNullOrEmpty(tankLinearizationDefinition.H3Item))
            {
                SetH3Item(tankLinearizationDefinition.H3Item);
            }

            if (!string.IsNullOrEmpty(tankLinearizationDefinition.H4Item))
            {
                SetH4Item(tankLinearizationDefinition.H4Item);
            }

            if (!string.IsNullOrEmpty(tankLinearizationDefinition.DItem))
            {
                DItem(tankLinearizationDefinition.DItem);
            }

            if (!string.IsNullOrEmpty(tankLinearizationDefinition.FhItem))
            {
                FhItem(tankLinearizationDefinition.FhItem);
            }
        }

        /// <summary>
        /// Gets the item from Controller.GetOrCreateBindableDataItem, casts it to DataItem and
        /// looks up the description as a resource string keyed by the item definition's
        /// Description. If Controller or its ResourceProvider is null, it logs at Info level and
        /// leaves H1 unset.
        /// </summary>
        private void SetH1Item(string h1Item)
        {
            if (this.Controller == null || this.Controller.ResourceProvider == null)
            {
                Logger.Info("VerticalTankLinearizationControl :: SetH1Item : Controller is Null.");
                return;
            }
            // Assigning through the property raises PropertyChanged for H1DataItem.
            this.H1DataItem = this.Controller.GetOrCreateBindableDataItem(h1Item) as DataItem;
            this.H1Description = this.H1DataItem == null ? null : this.Controller.ResourceProvider.GetString(this.H1DataItem.Definition.Description);
            // The handler is attached only when the lookup produced a DataItem, and Dispose
            // detaches it.
            if (_H1DataItem != null)
            {
                _H1DataItem.PropertyChanged += OnH1DataItemPropertyChanged;
            }
        }

        /// <summary>
        /// Same steps as SetH1Item, applied to the H2 item name.
        /// </summary>
        private void SetH2Item(string h2Item)
        {
            if (this.Controller == null || this.Controller.ResourceProvider == null)
            {
                Logger.Info("VerticalTankLinearizationControl :: SetH1Item : Controller is Null.");
                return;
            }
            this.H2DataItem = this.Controller.GetOrCreateBindableDataItem(h2Item) as DataItem;
            this.H2Description = this.H2DataItem == null ? null : this.Controller.ResourceProvider.GetString(this.H2DataItem.Definition.Description);
            if (_H2DataItem != null)
            {
                _H2DataItem.PropertyChanged += OnH2DataItemPropertyChanged;
            }
        }

        /// <summary>
        /// Same steps as SetH1Item, applied to the H3 item name.
        /// </summary>
        private void SetH3Item(string h3Item)
        {
            if (this.Controller == null || this.Controller.ResourceProvider == null)
            {
                Logger.Info("VerticalTankLinearizationControl :: SetH1Item : Controller is Null.");
                return;
            }
            this.H3DataItem = this.Controller.GetOrCreateBindableDataItem(h3Item) as DataItem;
            this.H3Description = this.H3DataItem == null ? null : this.Controller.ResourceProvider.GetString(this.H3DataItem.Definition.Description);
            if (_H3DataItem != null)
            {
                _H3DataItem.PropertyChanged += OnH3DataItemPropertyChanged;
            }
        }

        /// <summary>
        /// Same steps as SetH1Item, applied to the H4 item name.
        /// </summary>
        private void SetH4Item(string h4Item)
        {
            if (this.Controller == null || this.Controller.ResourceProvider == null)
            {
                Logger.Info("VerticalTankLinearizationControl :: SetH1Item : Controller is Null.");
                return;
            }
            this.H4DataItem = this.Controller.GetOrCreateBindableDataItem(h4Item) as DataItem;
            this.H4Description = this.H4DataItem == null ? null : this.Controller.ResourceProvider.GetString(this.H4DataItem.Definition.Description);
            if (_H4DataItem != null)
            {
                _H4DataItem.PropertyChanged += OnH4DataItemPropertyChanged;
            }
           
        }

        /// <summary>
        /// Same steps as SetH1Item, applied to the D item name.
        /// </summary>
        private void DItem(string dItem)
        {
            if (this.Controller == null || this.Controller.ResourceProvider == null)
            {
                Logger.Info("VerticalTankLinearizationControl :: SetH1Item : Controller is Null.");
                return;
            }
            this.DDataItem = this.Controller.GetOrCreateBindableDataItem(dItem) as DataItem;
            this.DDescription = this.DDataItem == null ? null : this.Controller.ResourceProvider.GetString(this.DDataItem.Definition.Description);
            if (_DDataItem != null)
            {
                _DDataItem.PropertyChanged += OnDDataItemPropertyChanged;
            }
        
        }

        /// <summary>
        /// Same steps as SetH1Item, applied to the Fh item name.
        /// </summary>
        private void FhItem(string fhItem)
        {
            if (this.Controller == null || this.Controller.ResourceProvider == null)
            {
                Logger.Info("VerticalTankLinearizationControl :: SetH1Item : Controller is Null.");
                return;
            }
            this.FhDataItem = this.Controller.GetOrCreateBindableDataItem(fhItem) as DataItem;
            this.FhDescription = this.FhDataItem == null ? null : this.Controller.ResourceProvider.GetString(this.FhDataItem.Definition.Description);
            if (_FhDataItem != null)
            {
                _FhDataItem.PropertyChanged += OnFhDataItemPropertyChanged;
            }

        }
        /// <summary>
        /// Loads a picture from the device package by file name into Icon. It needs Device and
        /// Package and logs an error if either is null. Called from a non-UI thread, it queues
        /// itself onto the dispatcher and returns at once, so Icon is filled in later.
        /// </summary>
        public void SetTankImage(string fileName)
        {
            this.Icon = null;

            if (this.Device == null)
            {
                this._Log.Error("Overlay::InitializeIcon: Failed to initialize Icon. Device object is Null");
                return;
            }
            if (this.Device.Package == null)
            {
                this._Log.Error("Overlay::InitializeIcon: Failed to initialize Icon. Package object is Null");
                return;
            }
            BitmapImage icon = null;
            // A BitmapImage assigned to a bound property must be created on the dispatcher thread;
            // otherwise the whole call is posted at Normal priority and every check runs again
            // there.
            if (this.Dispatcher.CheckAccess())
            {
                using (Stream stream = this.Device.Package.GetFileStream(fileName))
                {
                    // A null stream means the package has no such file; the error is logged and
                    // Icon stays null.
                    if (stream != null)
                    {
                        icon = new BitmapImage();
                        icon.BeginInit();
                        icon.CacheOption = BitmapCacheOption.OnLoad;
                        icon.StreamSource = stream;
                        icon.EndInit();
                        // Freezing makes the bitmap read-only, so WPF can share it without change
                        // tracking.
                        icon.Freeze();
                        stream.Close();
                    }
                    else
                    {
                        this._Log.Error(string.Format("DataControl::SetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", fileName));
                    }
                }
                // Gets either the decoded bitmap or null, and raises PropertyChanged for Icon in
                // both cases.
                this.Icon = icon;
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    this.SetTankImage(fileName);
                }
                ));
            }
        }

        /// <summary>
        /// Event Call back
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void OnDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Event Call back
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void OnH1DataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        private void OnH2DataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void OnH3DataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void OnH4DataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void OnDDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void OnFhDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Called when the user types values in the control. The device class reports an error
        /// if its validation fails.
        /// In this method we are validating  whether user input matches the regular expression. 
        /// TryParse validation is done here to prevent text with "-" being passed 
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Decides whether the new text is kept and, if kept, stores it in _OldDataItemValue;
            // if not, it puts the stored text back. Typing "12.5" is kept, while "12.5.3" is
            // reverted to "12.5".
            var txtbox = sender as TextBox;
            if (txtbox == null)
            {
                return;
            }
            // Clearing a box is allowed and is not stored; OnLostFocus later restores the text the
            // box had on focus.
            if (string.IsNullOrEmpty(txtbox.Text))  //check for empty or NUll text and exit if true
            {
                return;
            }
            bool setText = false;
            var regexSpecialCharacters = new Regex("[^0-9-.]+");
            // A lone "." is allowed while typing but is not stored as the last accepted text.
            if (txtbox.Text == "." && txtbox.Text.Contains('.'))
            {
                return;
            }
            // The pattern matches any character other than a digit, '-' or '.', so the checks
            // inside run only for text made of those characters.
            if (!regexSpecialCharacters.IsMatch(txtbox.Text))
            {
                // Counts decimal points: "1.5" passes here, while "1.5." falls through to the
                // TryParse check below.
                if (txtbox.Text.Where(lst => lst.ToString() == ".").Count() < 2)  //second condition for multiple decimal values
                {
                    if (txtbox.Text.Where(lst => lst.ToString() == "-").Count() < 2)  //second condition for multiple "-" values
                    {
                        if (txtbox.Text.Contains("-"))
                        {
                            // A minus sign is kept only in first place, so "-3" and a lone "-" are
                            // accepted, while "3-" falls through.
                            if (txtbox.Text[0].ToString() == "-")  //condition for having an "-" value at the beginning
                            {
                                setText = true;
                                _OldDataItemValue = txtbox.Text;
                                return;
                            }
                        }
                        else
                        {
                            setText = true;
                            _OldDataItemValue = txtbox.Text;
                            return;
                        }
                    }
                }
            }
            // Text that failed the character rules gets a second chance: double.TryParse in the
            // current culture may still accept it. For example "1e3" contains 'e' but parses as
            // 1000, so it is kept.
            setText = false;
            if (!setText)
            {
                double convertedvalue;
                if (Double.TryParse(txtbox.Text, out convertedvalue))
                {
                    _OldDataItemValue = txtbox.Text;
                    return;
                }
                else
                {
                    // Putting the old text back raises TextChanged again; that text passes the
                    // rules or is empty, so the handler does not loop.
                    txtbox.Text = _OldDataItemValue;
                    return;
                }
            }
        }

        /// <summary>
        /// Both saved values are taken from the text on entry, so a rejected edit reverts to at
        /// most what the box held when it got focus.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            var txtbox = sender as TextBox;
            if (txtbox == null)
            {
                return;
            }
            _OldDataItemValue = txtbox.Text;
            this._PreviousDataItemValue = txtbox.Text;
        }

        /// <summary>
        /// On leaving a box, non-empty text is reformatted to exactly three decimals, and an empty
        /// box gets its focus-time text back.
        /// </summary>
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            var txtbox = sender as TextBox;
            if (txtbox == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(txtbox.Text))
            {
                double convertedValue;
                // If parsing fails, convertedValue is 0, so text left as "-" becomes "0.000".
                Double.TryParse(txtbox.Text, out convertedValue);

                // For example, "12.3456" rounds to 12.346 and is shown as "12.346", and "7"
                // becomes "7.000", using the current culture's decimal separator.
                txtbox.Text = string.Format("{0:0.000}", Math.Round(convertedValue, 3));
            }
            else
            {
                txtbox.Text = this._PreviousDataItemValue;
            }

        }

        /// <summary>
        /// Marks Copy, Cut and Paste as handled during the preview phase, so the TextBox never runs
        /// them; other commands such as Undo pass through.
        /// </summary>
        void OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy ||
                e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The saved value is cleared before the sender check, so a sender that is not a TextBox
        /// leaves it empty rather than holding text from an earlier focus.
        /// </summary>
        private void OnGotFocusFhDataItem(object sender, RoutedEventArgs e)
        {
            var txtbox = sender as TextBox;
            this._OldFhDataItemValue = string.Empty;
            if (txtbox == null)
            {
                return;
            }
            _OldFhDataItemValue = txtbox.Text;
        }

        /// <summary>
        /// Accepts the Fh value only when it lies between 50 and 100 inclusive and shows it with
        /// one decimal; anything else, including empty text, goes back to the text the box had on
        /// focus.
        /// </summary>
        private void OnLostFocusFhDataItem(object sender, RoutedEventArgs e)
        {
            var txtbox = sender as TextBox;
            if (txtbox == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(txtbox.Text))
            {
                double convertedValue;
                // When parsing fails, convertedValue is 0, which is below the range, so the saved
                // text is restored.
                Double.TryParse(txtbox.Text, out convertedValue);

                // The range is checked before rounding: 49.96 is rejected even though it would
                // display as "50.0", and 100.04 is rejected as well.
                if (convertedValue >= 50 && convertedValue <= 100)
                {
                    // For example, "75.46" rounds to 75.5 and is shown as "75.5".
                    txtbox.Text = string.Format("{0:0.0}", Math.Round(convertedValue, 1));
                }
                else
                {
                    txtbox.Text = _OldFhDataItemValue;
                }
            }
            else
            {
                txtbox.Text = _OldFhDataItemValue;
            }
        }
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposable">disposable</param>
        protected override void Dispose(bool disposable)
        {
            // Each item is unsubscribed before it is disposed, then its field is nulled, so a
            // second call skips it.
            if (disposable)
            {
                // The fields are written directly rather than through the properties, so no
                // PropertyChanged is raised for the removed items.
                if (this._H1DataItem != null)
                {
                    this._H1DataItem.PropertyChanged -= OnH1DataItemPropertyChanged;
                    this._H1DataItem.Dispose();
                    this._H1DataItem = null;
                }
                if (this._H2DataItem != null)
                {
                    this._H2DataItem.PropertyChanged -= OnH2DataItemPropertyChanged;
                    this._H2DataItem.Dispose();
                    this._H2DataItem = null;
                }
                if (this._H3DataItem != null)
                {
                    this._H3DataItem.PropertyChanged -= OnH3DataItemPropertyChanged;
                    this._H3DataItem.Dispose();
                    this._H3DataItem = null;
                }
                if (this._H4DataItem != null)
                {
                    this._H4DataItem.PropertyChanged -= OnH4DataItemPropertyChanged;
                    this._H4DataItem.Dispose();
                    this._H4DataItem = null;
                }
                if (this._DDataItem != null)
                {
                    this._DDataItem.PropertyChanged -= OnDDataItemPropertyChanged;
                    this._DDataItem.Dispose();
                    this._DDataItem = null;
                }
                if (this._FhDataItem !=null)
                {
                    this._FhDataItem.PropertyChanged -= OnFhDataItemPropertyChanged;
                    this._FhDataItem.Dispose();
                    this._FhDataItem = null;
                }
            }
            // Base disposal runs after the data items are released, whatever the value of
            // disposable.
            base.Dispose(disposable);
        }
    }

}
