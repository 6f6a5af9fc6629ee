/*
 * Edits the parameters of a horizontal tank linearization: it binds up to six data items named by
 * a TankLinearizationDefinition (H1 to H4, D and Fh) and shows a tank picture loaded from the
 * device package. Initialize checks Device, Package and Definition and applies the enable, margin
 * and state settings. It then loads the image, resolves each configured item through
 * Controller.GetOrCreateBindableDataItem along with its localized description, and only then makes
 * the control its own DataContext. The remaining handlers work on TextBox input: OnTextChanged
 * filters typing, the focus handlers restore or reformat values, and the Fh pair also enforces a
 * 50 to 100 range. Dispose detaches from and disposes the six items.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for HorizontalTankLinearizationControl.xaml
    /// </summary>
    public partial class HorizontalTankLinearizationControl: DataControl
    {
        #region Fields

        /// <summary>
        /// Each of the six item fields is set from the definition during Initialize, gets a
        /// PropertyChanged subscription, and is released in Dispose.
        /// </summary>
        private DataItem _H1DataItem;
        private DataItem _H2DataItem;
        private DataItem _H3DataItem;
        private DataItem _H4DataItem;
        private DataItem _DDataItem;
        private DataItem _FhDataItem;
        /// <summary>
        /// Last accepted text during the current edit, which OnTextChanged puts back when new text
        /// is rejected. One field is shared by every TextBox that uses these handlers, and
        /// OnGotFocus resets it for the box being entered.
        /// </summary>
        private string _OldDataItemValue = string.Empty;
        /// <summary>
        /// Text the box had when it took focus, restored by OnLostFocus if the text left behind is
        /// empty or not a number.
        /// </summary>
        private string _PreviousDataItemValue = string.Empty;
        /// <summary>
        /// Text of the Fh box when it took focus, restored by OnLostFocusFhDataItem when the entry
        /// is empty or outside the allowed range.
        /// </summary>
        private string _OldFhDataItemValue = string.Empty;
        #endregion

        #region Properties

        /// <summary>
        /// H1DataItem Property of type DataItem
        /// </summary>
        public DataItem H1DataItem
        {
            get { return _H1DataItem; }
            // The setter raises PropertyChanged so bindings refresh when an item is assigned; the
            // H2 to Fh item properties work the same way.
            protected set
            {
                _H1DataItem = value;
                OnPropertyChanged("H1DataItem");
            }
        }

        /// <summary>
        /// H2DataItem Property of type DataItem
        /// </summary>
        public DataItem H2DataItem
        {
            get { return _H2DataItem; }
            protected set
            {
                _H2DataItem = value;
                OnPropertyChanged("H2DataItem");
            }
        }

        /// <summary>
        /// H3DataItem Property of type DataItem
        /// </summary>
        public DataItem H3DataItem
        {
            get { return _H3DataItem; }
            protected set
            {
                _H3DataItem = value;
                OnPropertyChanged("H3DataItem");
            }
        }

        /// <summary>
        /// H4DataItem Property of type DataItem
        /// </summary>
        public DataItem H4DataItem
        {
            get { return _H4DataItem; }
            protected set
            {
                _H4DataItem = value;
                OnPropertyChanged("H4DataItem");
            }
        }

        /// <summary>
        /// DDataItem Property of type DataItem
        /// </summary>
        public DataItem DDataItem
        {
            get { return _DDataItem; }
            protected set
            {
                _DDataItem = value;
                OnPropertyChanged("DDataItem");
            }
        }

        /// <summary>
        ///  FhDataItem Property of type DataItem
        /// </summary>
        public DataItem FhDataItem
        {
            get { return _FhDataItem; }
            protected set
            {
                _FhDataItem = value;
                OnPropertyChanged("FhDataItem");
            }
        }

        /// <summary>
        /// H1 Description
        /// </summary>
        public string H1Description { get; set; }

        /// <summary>
        /// H2 Description
        /// </summary>
        public string H2Description { get; set; }

        /// <summary>
        /// H3 Description
        /// </summary>
        public string H3Description { get; set; }

        /// <summary>
        /// H4 Description
        /// </summary>
        public string H4Description { get; set; }

        /// <summary>
        /// D Description
        /// </summary>
        public string DDescription { get; set; }

        /// <summary>
        /// Fh Description
        /// </summary>
        public string FhDescription { get; set; }

        /// <summary>
        /// The tank picture, set through SetTankImage; the setter notifies, so a binding also picks
        /// up an image that arrives later from the dispatcher.
        /// </summary>
        public ImageSource TankIcon
        {
            get
            {
                return _TankIcon;
            }
            set
            {
                _TankIcon = value;
                OnPropertyChanged("TankIcon");
            }
        }

        /// <summary>
        /// A second picture, set by SetTankShapeImage, with the same change notification as
        /// TankIcon.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                return _Icon;
            }
            set
            {
                _Icon = value;
                OnPropertyChanged("Icon");
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the HorizontalTankLinearizationControl class.
        /// </summary>
        public HorizontalTankLinearizationControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize this control
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Without Device, its Package or Definition, the control gets no image, no items and
            // no DataContext.
            if (Device == null || Device.Package == null || Definition == null)
            {
                Logger.Error("VerticalTankLinearizationControl :: Initialize : Failed to initialize. Device or Definition is Null", LogType.ConsoleFile);
                return;
            }

            if (DataItem != null)
            {
                // Subscribed before the definition type is checked, so this subscription exists
                // even when Initialize stops early below.
                DataItem.PropertyChanged += OnDataItemPropertyChanged;
            }

            // Set Enable flag
            Enabled = Definition.Enabled;

            // Set Margin
            SetMargin(Definition);

            //Control Enable/Disable/Hide
            ApplyControlState();

            // Only a TankLinearizationDefinition names the six items. Any other definition type
            // ends Initialize here, after the enable state and margin have already been applied.
            var tankLinearizationDefinition = Definition as TankLinearizationDefinition;

            if(tankLinearizationDefinition == null)
            {
                Logger.Debug("VerticalTankLinearizationControl :: Initialize : Failed to get TankLinearizationDefinition. TankLinearizationDefinition is Null", LogType.ConsoleFile);
                return;
            }

            SetTankImage("Transmitter_Horizontaal.png");
            SetTankVariables(tankLinearizationDefinition);
            // DataContext is assigned last because the description properties are plain
            // auto-properties without change notification. A binding reads them when DataContext
            // is set, so they must already hold their values by then.
            DataContext = this;
        }

        /// <summary>
        /// Each item is optional: a null or empty name in the definition leaves that item and its
        /// description null.
        /// </summary>
        private void SetTankVariables(TankLinearizationDefinition tankLinearizationDefinition)
        {
            if(!string.IsNullOrEmpty(tankLinearizationDefinition.H1Item))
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

        private void SetH1Item(string h1Item)
        {
            // Both the item lookup and its description go through Controller and its
            // ResourceProvider, so if either is missing the item stays null.
            if (Controller == null || Controller.ResourceProvider == null)
            {
                Logger.Info("VerticalTankLinearizationControl :: SetH1Item : Controller or ResourceProvider is Null.", LogType.ConsoleFile);
                return;
            }

            // Assigned through the property so PropertyChanged is raised. A result that is not a
            // DataItem becomes null, which also leaves the description null and skips the
            // subscription.
            H1DataItem = Controller.GetOrCreateBindableDataItem(h1Item) as DataItem;
            // The item definition's Description serves as the key passed to
            // ResourceProvider.GetString for the displayed text.
            H1Description = H1DataItem == null ? null : Controller.ResourceProvider.GetString(H1DataItem.Definition.Description);
            
            if (_H1DataItem != null)
            {
                _H1DataItem.PropertyChanged += OnH1DataItemPropertyChanged;
            }
        }

        /// <summary>
        /// Same steps as SetH1Item, storing into H2DataItem and H2Description.
        /// </summary>
        private void SetH2Item(string h2Item)
        {
            if (Controller == null || Controller.ResourceProvider == null)
            {
                Logger.Info("VerticalTankLinearizationControl :: SetH1Item : Controller or ResourceProvider is Null.", LogType.ConsoleFile);
                return;
            }

            H2DataItem = Controller.GetOrCreateBindableDataItem(h2Item) as DataItem;
            H2Description = H2DataItem == null ? null : Controller.ResourceProvider.GetString(H2DataItem.Definition.Description);

            if(_H2DataItem != null)
            {
                _H2DataItem.PropertyChanged += OnH2DataItemPropertyChanged;
            }
        }

        /// <summary>
        /// Same steps as SetH1Item, storing into H3DataItem and H3Description.
        /// </summary>
        private void SetH3Item(string h3Item)
        {
            if (Controller == null || Controller.ResourceProvider == null)
            {
                Logger.Info("VerticalTankLinearizationControl :: SetH1Item : Controller or ResourceProvider  is Null.", LogType.ConsoleFile);
                return;
            }

            H3DataItem = Controller.GetOrCreateBindableDataItem(h3Item) as DataItem;
            H3Description = H3DataItem == null ? null : Controller.ResourceProvider.GetString(H3DataItem.Definition.Description);

            if (_H3DataItem != null)
            {
                _H3DataItem.PropertyChanged += OnH3DataItemPropertyChanged;
            }
        }

        /// <summary>
        /// Same steps as SetH1Item, storing into H4DataItem and H4Description.
        /// </summary>
        private void SetH4Item(string h4Item)
        {
            if (Controller == null || Controller.ResourceProvider == null)
            {
                Logger.Info("VerticalTankLinearizationControl :: SetH1Item : Controller or ResourceProvider  is Null.", LogType.ConsoleFile);
                return;
            }

            H4DataItem = Controller.GetOrCreateBindableDataItem(h4Item) as DataItem;
            H4Description = H4DataItem == null ? null : Controller.ResourceProvider.GetString(H4DataItem.Definition.Description);

            if (_H4DataItem != null)
            {
                _H4DataItem.PropertyChanged += OnH4DataItemPropertyChanged;
            }
        }

        /// <summary>
        /// Same steps as SetH1Item, storing into DDataItem and DDescription.
        /// </summary>
        private void DItem(string dItem)
        {
            if (Controller == null || Controller.ResourceProvider == null)
            {
                Logger.Info("VerticalTankLinearizationControl :: SetH1Item : Controller or ResourceProvider  is Null.", LogType.ConsoleFile);
                return;
            }

            DDataItem = Controller.GetOrCreateBindableDataItem(dItem) as DataItem;
            DDescription = DDataItem == null ? null : Controller.ResourceProvider.GetString(DDataItem.Definition.Description);

            if (_DDataItem != null)
            {
                _DDataItem.PropertyChanged += OnDDataItemPropertyChanged;
            }
        }

        /// <summary>
        /// Same steps as SetH1Item, storing into FhDataItem and FhDescription.
        /// </summary>
        private void FhItem(string fhItem)
        {
            if (Controller == null || Controller.ResourceProvider == null)
            {
                Logger.Info("VerticalTankLinearizationControl :: SetH1Item : Controller or ResourceProvider  is Null.", LogType.ConsoleFile);
                return;
            }

            FhDataItem = Controller.GetOrCreateBindableDataItem(fhItem) as DataItem;
            FhDescription = FhDataItem == null ? null : Controller.ResourceProvider.GetString(FhDataItem.Definition.Description);

            if (_FhDataItem != null)
            {
                _FhDataItem.PropertyChanged += OnFhDataItemPropertyChanged;
            }
        }

        /// <summary>
        /// Backing fields for TankIcon and Icon.
        /// </summary>
        private ImageSource _TankIcon;
        private ImageSource _Icon;

        private void SetTankImage(string fileName)
        {
            // Cleared first, so any failure below leaves no image rather than an older one.
            TankIcon = null;
            if (Device == null)
            {
                _Log.Error("Overlay::InitializeIcon: Failed to initialize Icon. Device object is Null", LogType.ConsoleFile);
                return;
            }

            if (Device.Package == null)
            {
                _Log.Error("Overlay::InitializeIcon: Failed to initialize Icon. Package object is Null", LogType.ConsoleFile);
                return;
            }

            BitmapImage image = null;
            // Loading happens on the dispatcher thread. From any other thread the method queues
            // itself there with BeginInvoke and returns at once, so the image appears later.
            if (Dispatcher.CheckAccess())
            {
                using (Stream stream = Device.Package.GetFileStream(fileName))
                {
                    if (stream != null)
                    {
                        image = new BitmapImage();
                        image.BeginInit();
                        // OnLoad makes EndInit read the whole stream into memory, which is what
                        // allows the stream to be closed right after.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.StreamSource = stream;
                        image.EndInit();
                        // Freezing makes the bitmap read-only, so it can be shared across threads.
                        image.Freeze();
                        stream.Close();
                    }
                    else
                    {
                        // A missing resource is only logged, and TankIcon is then set to null.
                        _Log.Error(string.Format("DataControl::SetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", fileName), LogType.ConsoleFile);
                    }
                }

                TankIcon = image;
            }
            else
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => { SetTankImage(fileName); }));
            }
        }

        /// <summary>
        /// Same loading steps as SetTankImage, but the result is stored in Icon instead of
        /// TankIcon.
        /// </summary>
        public void SetTankShapeImage(string fileName)
        {
            Icon = null;
            if (Device == null)
            {
                _Log.Error("Overlay::InitializeIcon: Failed to initialize Icon. Device object is Null", LogType.ConsoleFile);
                return;
            }

            if (Device.Package == null)
            {
                _Log.Error("Overlay::InitializeIcon: Failed to initialize Icon. Package object is Null", LogType.ConsoleFile);
                return;
            }

            BitmapImage image = null;
            if (Dispatcher.CheckAccess())
            {
                using (Stream stream = Device.Package.GetFileStream(fileName))
                {
                    if (stream != null)
                    {
                        image = new BitmapImage();
                        image.BeginInit();
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.StreamSource = stream;
                        image.EndInit();
                        image.Freeze();
                        stream.Close();
                    }
                    else
                    {
                        _Log.Error(string.Format("DataControl::SetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", fileName), LogType.ConsoleFile);
                    }
                }

                Icon = image;
            }
            else
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => { SetTankShapeImage(fileName); }));
                
            }
        }
        #endregion

        #region Event Handler

        private void OnDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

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

        #endregion
        
        /// <summary>
        /// Runs after each text change. It keeps the box at text that passes a character check or
        /// parses as a double, and otherwise reverts to _OldDataItemValue. Empty text and a lone
        /// "." are left untouched, so the box can be cleared or a decimal started.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox == null || string.IsNullOrEmpty(textBox.Text))
            {
                return;
            }

            var isNegativeNumber = false;
            // Matches any run of characters other than digits, '-' and '.'.
            var regexSpecialCharacters = new System.Text.RegularExpressions.Regex("[^0-9-.]+"); //regex that matches disallowed text
            if (textBox.Text == "." && textBox.Text.Contains('.'))
            {
                return;
            }
            // isNegativeNumber is set for any text, signed or not, that has only those characters,
            // at most one '.', and at most one '-' placed first. For example "-", "3." and "-2.5"
            // all pass and become the new _OldDataItemValue.
            if (!(regexSpecialCharacters.IsMatch(textBox.Text)))
            {
                if (textBox.Text.Where(lst => lst.ToString() == ".").Count() < 2)
                {
                    if (textBox.Text.Where(lst => lst.ToString() == "-").Count() < 2)
                    {
                        if (textBox.Text.Contains('-'))
                        {
                            if (textBox.Text[0].ToString() == "-")
                            {
                                isNegativeNumber = true;
                                _OldDataItemValue = textBox.Text;
                            }
                        }
                        else
                        {
                            isNegativeNumber = true;
                            _OldDataItemValue = textBox.Text;
                        }
                    }
                }
            }

            // Text that fails the character checks is still kept if double.TryParse accepts it
            // under the current culture; otherwise it is replaced. For example, typing "12a" after
            // "12" puts back "12". Setting Text raises TextChanged again, so the restored text
            // goes through this handler once more.
            if(!isNegativeNumber)
            {
                double parsedValue;
                var positiveParseResult = double.TryParse(textBox.Text, out parsedValue);
                //set old value
                if(positiveParseResult)
                {
                    _OldDataItemValue = textBox.Text;
                }
                else // replace with old value.
                {
                    textBox.Text = _OldDataItemValue;
                }               
            } 
        }

        /// <summary>
        /// Entering a box sets both baselines to its current text.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox == null)
            {
                return;
            }

            _OldDataItemValue = textBox.Text;
            _PreviousDataItemValue = textBox.Text;
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox == null)
            {
                return;
            }

            // Non-empty text that parses is normalized to three decimals: "2.5" becomes "2.500"
            // and "1.23456" rounds to "1.235". Unparsable or empty text goes back to the value
            // from focus time.
            if(!string.IsNullOrEmpty(textBox.Text))
            {
                double parsedValue;
                if (!double.TryParse(textBox.Text, out parsedValue))
                {
                    textBox.Text = _PreviousDataItemValue;
                    return;
                }
                textBox.Text = string.Format("{0:0.000}", System.Math.Round(parsedValue, 3));
            }
            else
            {
                textBox.Text = _PreviousDataItemValue;
            }
            
        }

        /// <summary>
        /// Copy, Cut and Paste are marked handled before they execute, so these commands have no
        /// effect on the box this handler is attached to.
        /// </summary>
        private void OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true; // Do not copy, Cut or Paste text.
            }
        }

        private void OnGotFocusFhDataItem(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            // Reset before the null check, so a sender that is not a TextBox leaves an empty
            // baseline rather than one from an earlier box.
            _OldFhDataItemValue = string.Empty;
            if (textBox == null)
            {
                return;
            }

            _OldFhDataItemValue = textBox.Text;            
        }

        private void OnLostFocusFhDataItem(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox == null)
            {
                return;
            }

            // Accepts only values from 50 to 100 inclusive, shown with one decimal: "75.27"
            // becomes "75.3". The TryParse result is not checked, but a failed parse leaves
            // parsedValue at 0, which is below 50. Non-numeric text is therefore reverted just
            // like an out-of-range value such as "120".
            if(!string.IsNullOrEmpty(textBox.Text))
            {
                double parsedValue;
                double.TryParse(textBox.Text, out parsedValue);

                if(parsedValue >= 50 && parsedValue <= 100)
                {
                    textBox.Text = string.Format("{0:0.0}", System.Math.Round(parsedValue, 1));
                }
                else
                {
                    textBox.Text = _OldFhDataItemValue;
                }              
            }
            else
            {
                textBox.Text = _OldFhDataItemValue;
            }
        }

        #region Dispose

        /// <summary>
        /// Dispose()
        /// </summary>
        /// <param name="disposable"></param>
        protected override void Dispose(bool disposable)
        {
            // Each item is unsubscribed before it is disposed. The fields are cleared directly
            // rather than through the properties, so no PropertyChanged is raised during teardown,
            // and base.Dispose runs last.
            if (disposable)
            {
                if (_H1DataItem != null)
                {
                    _H1DataItem.PropertyChanged -= OnH1DataItemPropertyChanged;
                    _H1DataItem.Dispose();
                    _H1DataItem = null;
                }

                if (_H2DataItem != null)
                {
                    _H2DataItem.PropertyChanged -= OnH2DataItemPropertyChanged;
                    _H2DataItem.Dispose();
                    _H2DataItem = null;
                }

                if (_H3DataItem != null)
                {
                    _H3DataItem.PropertyChanged -= OnH3DataItemPropertyChanged;
                    _H3DataItem.Dispose();
                    _H3DataItem = null;
                }

                if (_H4DataItem != null)
                {
                    _H4DataItem.PropertyChanged -= OnH4DataItemPropertyChanged;
                    _H4DataItem.Dispose();
                    _H4DataItem = null;
                }

                if (_DDataItem != null)
                {
                    _DDataItem.PropertyChanged -= OnDDataItemPropertyChanged;
                    _DDataItem.Dispose();
                    _DDataItem = null;
                }

                if (_FhDataItem != null)
                {
                    _FhDataItem.PropertyChanged -= OnFhDataItemPropertyChanged;
                    _FhDataItem.Dispose();
                    _FhDataItem = null;
                }
            }

            base.Dispose(disposable);
        }
        #endregion
    }
}
