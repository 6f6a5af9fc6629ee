/*
 * A WPF radio button bound to a data item that the Controller supplies for its Definition. The
 * constructor wires the button's Checked and Unchecked events and a click on the text block.
 * Initialize must run after Controller, Definition and Device are set: it fetches the DataItem,
 * applies label, image, margin, visibility, enablement and tooltip, then subscribes to the
 * DataItem's property changes and to language changes. User or programmatic check changes funnel
 * into OnDataChanged, which records the value on the DataItem and either marks it as a pending
 * highlighted change or as not yet written to hardware. Public setters called from other threads
 * are rerun on the UI thread through Dispatcher.Invoke.
 */
using System;
using System.Linq;

namespace SOLRELIO.Controls
{
    public partial class RadioButton : DataControl
    {
        /// <summary>
        /// Backing field for Source; Initialize fills it from DataItem.Source.
        /// </summary>
        private System.Windows.Media.ImageSource _Source;
        public System.Windows.Media.ImageSource Source
        {
            get
            {
                return _Source;
            }
            set
            {
                _Source = value;
                // Change notification is raised on every set, even when the value is unchanged, so
                // bindings to Source refresh.
                OnPropertyChanged(nameof(Source));
            }
        }
        /// <summary>
        /// Backs the Enabled override, kept apart from WPF's IsEnabled; a new control reports
        /// enabled until told otherwise.
        /// </summary>
        private bool _IsControlEnabled = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public RadioButton()
        {
            // InitializeComponent creates the XAML-named elements (radiobutton, txtblock, image,
            // StatusImage), so it must run before any handler is attached to them.
            this.InitializeComponent();
            // hook up the radio check/uncheck events
            radiobutton.Checked += OnChecked;
            // Both Checked and Unchecked go to OnDataChanged, so when a group switches, the newly
            // checked button and the one losing its check each update their own DataItem.
            radiobutton.Unchecked += OnUnchecked;
            // hook up the preview mouse down event to allow setting the radio button from its text
            txtblock.PreviewMouseLeftButtonDown += TxtBlockPreviewMouseLeftButtonDown;
        }
        /// <summary>
        /// Enable
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return _IsControlEnabled;
            }
            set
            {
                // From a non-UI thread, the whole setter is replayed synchronously on the
                // dispatcher and then returns, so the assignment is not applied twice.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(delegate()
                    {
                        _IsControlEnabled = value;
                        IsEnabled = value;
                        // The tooltip is only applied when disabling; re-enabling leaves any
                        // tooltip already set on the inner button in place.
                        if (!Enabled)
                        {
                            SetToolTip();
                        }
                    }));
                    return;
                }
                _IsControlEnabled = value;
                IsEnabled = value;
                if (Enabled == false)
                {
                    SetToolTip();
                }
            }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        {
            // The DataItem is fetched only when both Controller and Definition exist; otherwise
            // any DataItem already assigned is kept.
            if (Controller != null && Definition != null)
            {
                DataItem = Controller.GetOrCreateBindableDataItem(Definition.DataItem) as DataItem;
            }
            // Without a DataItem nothing below runs, so the control stays unbound and gets no
            // DataItem or language handlers.
            if (DataItem == null)
            {
                _Log.Error(string.Format("RadioButton:: Initialize : Failed to get Bindable dataItem for Definition {0}. DataItem is Null", Definition), SOLRELIO.Util.LogType.Communication);
                return;
            }
            DataContext = DataItem;
            if (Definition == null || Device == null || Device.ResourceProvider == null)
            {
                _Log.Error(string.Format("RadioButton:: Initialize : Failed to initialize for Definition {0}. Definition is Null", Definition), SOLRELIO.Util.LogType.Communication);
                return;
            }
            // The status is held at Written during setup and reset to NotWrittenToHardware at the
            // end of Initialize.
            DataItem.Status = SOLRELIO.Core.IOStatus.Written;
            Source = DataItem.Source;
            // SetProperties must run first: it may rewrite Definition.Visible from IncludeIf, and
            // the visibility steps below read that field.
            var ctrlDefinition = SetProperties();
            // set the name first so that any events raised due to change of label have access to the name
            radiobutton.Name = Definition.Name;
            // An empty label keeps whatever content the button already had.
            radiobutton.Content = !string.IsNullOrEmpty(Definition.Label) ? Device.ResourceProvider.GetString(Definition.Label) : radiobutton.Content;
            // Only a default definition forces a check; because the Checked handler is already
            // wired, this runs OnDataChanged, which sees IsDefault and records the value without
            // highlighting.
            radiobutton.IsChecked = Definition.IsDefault == true ? true : radiobutton.IsChecked;
            // A width of -1 means keep the current Width.
            Width = Definition.Width != -1 ? Definition.Width : Width;
            radiobutton.GroupName = ctrlDefinition.GroupName;

            // A margin is only parsed when the definition gives one; see SetMargin for the format.
            if (!string.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                Margin = SetMargin(ctrlDefinition);
            }
            if (Device == null)
            {
                _Log.Error(string.Format("RadioButton :: Initialize : Failed to Initialize for definition {0}. Device is Null", Definition), SOLRELIO.Util.LogType.Communication);
                return;
            }
            if (Controller == null || Controller.ResourceProvider == null)
            {
                _Log.Error(string.Format("RadioButton :: Initialize : Failed to Initialize for definition {0}. Controller or ResourceProvider is Null", Definition), SOLRELIO.Util.LogType.Communication);
                return;
            }
            // The variable definition is looked up by the control's name and is used only as a
            // fallback source for help and label text.
            var variableDefinition = Device.GetVariableDefinition(Definition.Name);
            // Show the control's description and label, falling back to those of the variable definition
            if (Definition != null && !string.IsNullOrEmpty(Definition.Description) && !string.IsNullOrEmpty(Definition.Label))
            {
                // Help and label are shown only when a source has both a description and a label;
                // if neither source has both, nothing is shown.
                Controller.ShowControlHelp(Controller.ResourceProvider.GetString(Definition.Description));
                Controller.ShowControlLabel(Controller.ResourceProvider.GetString(Definition.Label));
            }
            else if (variableDefinition != null && !string.IsNullOrEmpty(variableDefinition.Description) && !string.IsNullOrEmpty(variableDefinition.Label))
            {
                Controller.ShowControlHelp(Controller.ResourceProvider.GetString(variableDefinition.Description));
                Controller.ShowControlLabel(Controller.ResourceProvider.GetString(variableDefinition.Label));
            }
            // Subscribed only now, so the property changes made earlier in Initialize are not
            // mirrored by DataItemPropertyChanged.
            DataItem.PropertyChanged += DataItemPropertyChanged;

            if (Definition != null)
            {
                // An invisible definition collapses both the button and its status image.
                radiobutton.Visibility = Definition.Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                StatusImage.Visibility = Definition.Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            // An empty, hidden tooltip is the placeholder used when a disabled control has no
            // tooltip text.
            var tooltip = new System.Windows.Controls.ToolTip();
            tooltip.Visibility = System.Windows.Visibility.Hidden;
            // In the enabled branch the status image becomes Visible; the IncludeIf and Visible
            // checks below can still override that.
            if (Definition.Enabled)
            {
                IsEnabled = Definition.Enabled;
                radiobutton.IsEnabled = Definition.Enabled;
                txtblock.IsEnabled = Definition.Enabled;
                this.IsEnabled = Definition.Enabled;
                StatusImage.Visibility = Definition.Enabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
            else
            {
                txtblock.IsEnabled = false;
                radiobutton.IsEnabled = false;
                // A disabled label is drawn in a fixed grey; SetDataItemEnabled uses the same grey
                // and switches back to black when enabling.
                txtblock.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#525252") as System.Windows.Media.SolidColorBrush;
                if (ctrlDefinition != null && ctrlDefinition.ToolTip != null && !string.IsNullOrEmpty(ctrlDefinition.ToolTip))
                {
                    this.ToolTip = Device.ResourceProvider.GetString(ctrlDefinition.ToolTip);
                }
                else
                {
                    this.ToolTip = tooltip;
                }
            }
            // A feature-set mismatch disables the control even when the definition is enabled,
            // because this runs after the Enabled block and overrides it.
            if (!string.IsNullOrEmpty(Definition.IncludeIf) && !Device.IsFeatureSetMatch(Definition.IncludeIf))
            {
                IsEnabled = false;
                radiobutton.IsEnabled = false;
                txtblock.IsEnabled = false;
                // Here the status image still follows Definition.Enabled, so an enabled but
                // excluded control keeps its image visible.
                StatusImage.Visibility = Definition.Enabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                if (ctrlDefinition != null && ctrlDefinition.ToolTip != null && !string.IsNullOrEmpty(ctrlDefinition.ToolTip))
                {
                    this.ToolTip = Device.ResourceProvider.GetString(ctrlDefinition.ToolTip);
                }
                else
                {
                    this.ToolTip = tooltip;
                }
            }
            // Applied last so an invisible definition keeps the status image collapsed even after
            // the branches above made it Visible.
            if (!Definition.Visible)
                StatusImage.Visibility = System.Windows.Visibility.Collapsed;
            DataItem.Status = SOLRELIO.Core.IOStatus.NotWrittenToHardware;
            // Language changes are handled by OnCultureChanged, which re-resolves the label and
            // tooltip.
            Device.ResourceProvider.LanguageChanged += OnCultureChanged;
        }

        /// <summary>
        /// Sets Properties for the Control based on Definition
        /// </summary>
        private RadioButtonDefinition SetProperties()
        {
            // The cast yields null when Definition is not a RadioButtonDefinition; callers receive
            // that null.
            var ctrlDefinition = Definition as RadioButtonDefinition;
            // Image radio buttons can hide their text and show an image; plain ones always show
            // the looked-up label text.
            if (Definition != null && Definition.IsImageRadioButton)
            {
                // Note this writes to the shared Definition: a non-matching feature set makes it
                // invisible, while a missing Device or a match makes it visible.
                if (!string.IsNullOrEmpty(Definition.IncludeIf))
                {
                    if (Device != null && !Device.IsFeatureSetMatch(Definition.IncludeIf))
                        Definition.Visible = false;
                    else
                        Definition.Visible = true;
                }
                // Hidden, not Collapsed, so an image button without a label keeps the text's
                // layout space.
                if (string.IsNullOrEmpty(Definition.Label))
                {
                    txtblock.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    if (Device != null && Device.ResourceProvider != null)
                    {
                        txtblock.Text = Device.ResourceProvider.GetString(Definition.Label);
                        txtblock.Visibility = Definition.Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                }
                // The image appears only when the definition names an image source, which
                // GetImageSource resolves.
                if (ctrlDefinition != null && !string.IsNullOrEmpty(ctrlDefinition.ImageSource))
                {
                    image.Visibility = System.Windows.Visibility.Visible;
                    image.Source = GetImageSource(ctrlDefinition.ImageSource);
                }
                else
                {
                    image.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                // Plain buttons look up the label even when it is empty.
                if (Device != null && Definition != null)
                {
                    txtblock.Text = Device.ResourceProvider.GetString(Definition.Label);
                }
                txtblock.Visibility = Definition.Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            return ctrlDefinition;
        }

        /// <summary>
        /// Sets the margin for the Control Definition
        /// </summary>
        /// <param name="ctrlDefinition">Control Definition</param>
        /// <returns>Thickness</returns>
        private System.Windows.Thickness SetMargin(SOLRELIO.Common.ControlDefinition ctrlDefinition)
        {
            // Margin format is four comma-separated numbers: left, top, right, bottom. For example
            // "5,10,5,0" gives Thickness(5,10,5,0).
            double leftmargin, topmargin, rightmargin;
            double bottommargin = 0;
            // Empty entries are dropped, so "1,,2,3" yields only three parts and is rejected
            // below.
            string[] margin = ctrlDefinition.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            // Fewer than four parts keeps the current Margin unchanged; parts beyond the fourth
            // are ignored.
            if (margin.Count() < 4)
            {
                _Log.Debug(string.Format("RadioButton::SetMargin: Failed to set Margin for Control Definition {0}. Margin definition is invalid", ctrlDefinition.Name), SOLRELIO.Util.LogType.Communication);
                return Margin;
            }
            // A failed parse only logs; TryParse leaves the side at 0, so "5,x,5,0" becomes
            // Thickness(5,0,5,0).
            if (!Double.TryParse(margin[0], out leftmargin))
            {
                _Log.Debug(string.Format("RadioButton::SetMargin: Failed to set Margin for Control Definition {0}. Left margin data {1} is invalid", ctrlDefinition.Name, margin[0]), SOLRELIO.Util.LogType.Communication);
            }
            if (!Double.TryParse(margin[1], out topmargin))
            {
                _Log.Debug(string.Format("RadioButton::SetMargin: Failed to set Margin for Control Definition {0}. Top margin data {1} is invalid", ctrlDefinition.Name, margin[1]), SOLRELIO.Util.LogType.Communication);
            }
            if (!Double.TryParse(margin[2], out rightmargin))
            {
                _Log.Debug(string.Format("RadioButton::SetMargin: Failed to set Margin for Control Definition {0}. Right margin data {1} is invalid", ctrlDefinition.Name, margin[2]), SOLRELIO.Util.LogType.Communication);
            }
            if (!Double.TryParse(margin[3], out bottommargin))
            {
                _Log.Debug(string.Format("RadioButton::SetMargin: Failed to set Margin for Control Definition {0}. Bottom margin data {1} is invalid", ctrlDefinition.Name, margin[3]), SOLRELIO.Util.LogType.Communication);
            }
            return new System.Windows.Thickness(leftmargin, topmargin, rightmargin, bottommargin);
        }

        /// <summary>
        /// Setting text for radio button
        /// </summary>
        public void SetText(string value)
        {
            // Off the UI thread the call re-enters itself through the dispatcher and runs there.
            if (Dispatcher.CheckAccess())
                txtblock.Text = value;
            else
                Dispatcher.Invoke(new Action(delegate() { SetText(value); }));
        }

        /// <summary>
        /// To set the state of radiobutton to checked or unchecked
        /// </summary>
        public void SetRadioButtonChecked(bool value)
        {
            if (Dispatcher.CheckAccess())
            {
                // If the state changes, this raises Checked or Unchecked, which run OnDataChanged
                // before the DataItem fields below are updated.
                radiobutton.IsChecked = value;
                DataItem.Checked = value;
                DataItem.Value = value;
                if (value)
                {
                    // Only a check (value true) triggers a second OnDataChanged, now after the
                    // DataItem was updated.
                    OnDataChanged();
                }
            }
            else
                Dispatcher.Invoke(new Action(delegate() { SetRadioButtonChecked(value); }));
        }
        /// <summary>
        /// Method to Set the DataItem Checked Property as well as RadioButton IsChecked Property as provided in value
        /// </summary>  
        public void SetDataItemChecked(bool value)
        {
            if (Dispatcher.CheckAccess())
            {
                if (value)
                {
                    // IsDefault is set before OnDataChanged so the change is recorded without the
                    // yellow pending highlight.
                    Definition.IsDefault = true;
                    OnDataChanged();
                }
                else
                {
                    Definition.IsDefault = false;
                }
                // Setting IsChecked after OnDataChanged means that call saw the previous check
                // state; any resulting Checked or Unchecked event runs OnDataChanged again with
                // the new state.
                radiobutton.IsChecked = value;
                DataItem.Checked = value;
                DataItem.Value = value;
            }
            else
                Dispatcher.Invoke(new Action(delegate() { SetDataItemChecked(value); }));

        }
        /// <summary>
        /// To set radiobutton Checked state based on passed value
        /// </summary>
        public void RadioButtonChecked(bool value)
        {
            if (Dispatcher.CheckAccess())
            {
                if (value)
                {
                    // IsDefault is updated before IsChecked so the Checked handler's OnDataChanged
                    // takes the non-highlighted path.
                    Definition.IsDefault = true;
                    radiobutton.IsChecked = true;
                }
                else
                {
                    Definition.IsDefault = false;
                    radiobutton.IsChecked = false;
                }
                DataItem.Checked = value;
                DataItem.Value = value;
            }
            else
                Dispatcher.Invoke(new Action(delegate() { RadioButtonChecked(value); }));
        }
        /// <summary>
        /// Gets DataItem Checked Property value
        /// </summary>
        /// <returns>bool</returns>
        public bool IsChecked()
        {
            // Reads the inner button's state, not the DataItem; off the UI thread the synchronous
            // Invoke fills result before it is returned.
            bool result = false;
            if (Dispatcher.CheckAccess())
                return radiobutton.IsChecked.Value;
            else
                Dispatcher.Invoke(new Action(delegate() { result = IsChecked(); }));
            return result;
        }
        /// <summary>
        /// To set radiobutton enabled or disabled based on passed value
        /// </summary>
        public void SetDataItemEnabled(bool value)
        {
            if (Dispatcher.CheckAccess())
            {
                // Changes only the inner button, the text and the DataItem; the control's own
                // IsEnabled and the Enabled property are untouched.
                radiobutton.IsEnabled = value;
                DataItem.Enabled = value;
                txtblock.IsEnabled = value;
                if (value == false)
                {
                    txtblock.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#525252") as System.Windows.Media.SolidColorBrush;
                }
                else
                {
                    txtblock.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#000000") as System.Windows.Media.SolidColorBrush;
                }
                // A disabled item hides its status image but keeps its layout space.
                StatusImage.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
            else
                Dispatcher.Invoke(new Action(delegate() { SetDataItemEnabled(value); }));
        }
        /// <summary>
        /// Method to Set the Background
        /// </summary>  
        public void SetBackgroundempty()
        {
            if (Dispatcher.CheckAccess())
            {
                // Clears the yellow pending highlight that OnDataChanged sets and returns the
                // status to NotWrittenToHardware.
                txtblock.Background = null;
                DataItem.Status = SOLRELIO.Core.IOStatus.NotWrittenToHardware;
            }
            else
                Dispatcher.Invoke(new Action(delegate() { SetBackgroundempty(); }));

        }
        /// <summary>
        /// Method to Set the ToolTip if defined for the Control 
        /// </summary>
        public void SetToolTip()
        {
            if (Dispatcher.CheckAccess())
            {
                if (Definition != null)
                {
                    var ctrlDefinition = Definition as RadioButtonDefinition;
                    // Only a defined tooltip text is applied; otherwise the inner button's
                    // existing tooltip stays.
                    if (ctrlDefinition != null && ctrlDefinition.ToolTip != null && !string.IsNullOrEmpty(ctrlDefinition.ToolTip))
                    {
                        radiobutton.ToolTip = Device.ResourceProvider.GetString(ctrlDefinition.ToolTip);
                    }
                }
            }
            else
                Dispatcher.Invoke(new Action(delegate() { SetToolTip(); }));
        }
        /// <summary>
        /// Method to Set the content of Radiobutton and description as well as the tooltip to the resource (language) selected
        /// </summary> 
        public override void OnCultureChanged(string culture)
        {
            // The base handler runs first, then the label and tooltip are re-resolved in the new
            // language.
            base.OnCultureChanged(culture);
            if (Device != null && Device.ResourceProvider != null && Definition != null)
            {
                radiobutton.Content = !string.IsNullOrEmpty(Definition.Label) ? Device.ResourceProvider.GetString(Definition.Label) : radiobutton.Content;
                txtblock.Text = Device.ResourceProvider.GetString(Definition.Label);
                // The tooltip here goes on the control itself, not the inner button as in
                // SetToolTip.
                this.ToolTip = Device.ResourceProvider.GetString(Definition.ToolTip);
            }
        }
        /// <summary>
        /// Handle Data Changed Event
        /// </summary>  
        protected override void DataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Value changes are mirrored into Checked; other properties and a null Value are
            // ignored.
            if (e.PropertyName == "Value")
            {
                if (DataItem != null && DataItem.Value != null)
                {
                    if (Dispatcher.CheckAccess())
                    {
                        // Convert.ToBoolean maps numeric values to true when non-zero, for example
                        // 1 to true and 0 to false.
                        DataItem.Checked = Convert.ToBoolean(DataItem.Value);
                    }
                    else
                    {
                        // Off the UI thread the same handler is rerun on the dispatcher with the
                        // original arguments.
                        Dispatcher.Invoke(new Action(delegate()
                        {
                            DataItemPropertyChanged(sender, e);
                        }));
                    }
                }
            }
        }
        /// <summary>
        /// OnChange
        /// </summary> 
        private void OnDataChanged()
        {
            if (DataItem != null)
            {
                var ctrlDefinition = Definition as RadioButtonDefinition;
                // Only when AutoWrite is false can a change be held as pending; a definition of
                // another type always takes the direct path below.
                if (ctrlDefinition != null && !ctrlDefinition.AutoWrite)
                {
                    // A newly checked, non-default button becomes a pending change: yellow text
                    // background, and NotWritten status only if the definition is enabled.
                    if (radiobutton.IsChecked == true && !Definition.IsDefault)
                    {
                        txtblock.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow);
                        if (Definition.Enabled)
                        {
                            DataItem.Status = SOLRELIO.Core.IOStatus.NotWritten;
                        }
                        else
                        {
                            StatusImage.Visibility = System.Windows.Visibility.Hidden;
                        }
                        DataItem.SetUserValue((bool)radiobutton.IsChecked);
                        DataItem.Checked = (bool)radiobutton.IsChecked;
                        // Screen items are never marked hot; other pending items are.
                        DataItem.IsHot = ctrlDefinition.IsScreenItem ? false : true;
                        // Returning here keeps the highlight and pending status instead of the
                        // reset below.
                        return;
                    }
                }
                // Direct path, also taken by the button that was unchecked: records the value,
                // clears hot and highlight, and sets NotWrittenToHardware. For example, checking B
                // in a group with A checked highlights B while A is reset.
                DataItem.SetUserValue((bool)radiobutton.IsChecked);
                DataItem.Checked = (bool)radiobutton.IsChecked;
                DataItem.IsHot = false;
                txtblock.Background = null;
                DataItem.Status = SOLRELIO.Core.IOStatus.NotWrittenToHardware;
            }
        }
        /// <summary>
        /// Image Mouse up Event
        /// </summary> 
        private void ImageMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the image always checks the button, through the same path as
            // SetRadioButtonChecked(true).
            SetRadioButtonChecked(true);
        }
        /// <summary>
        /// To Dispose and release any resources in the control
        /// </summary>
        /// <param name="disposable">bool</param>
        protected override void Dispose(bool disposable)
        {
            // The three handlers are detached only when disposing; the base Dispose always runs.
            if (disposable)
            {
                // unhook the events we hooked in the constructor
                radiobutton.Checked -= OnChecked;
                radiobutton.Unchecked -= OnUnchecked;
                txtblock.PreviewMouseLeftButtonDown -= TxtBlockPreviewMouseLeftButtonDown;
            }
            // be sure to call the base class dispose
            base.Dispose(disposable);
        }
        /// <summary>
        /// To Check or Uncheck radio button on mouse left button down
        /// </summary> 
        private void TxtBlockPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A click on the text only ever checks the button, and only while it is enabled; the
            // Checked event then runs OnDataChanged.
            if (radiobutton.IsEnabled == true)
            {
                radiobutton.IsChecked = true;
            }
        }
        /// <summary>
        /// OnUnchecked Event
        /// </summary> 
        private void OnUnchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // An unchecked button records false through OnDataChanged's direct path.
            OnDataChanged();
        }
        /// <summary>
        /// OnChecked Event
        /// </summary> 
        private void OnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Whether the change is held as pending or recorded directly is decided in
            // OnDataChanged.
            OnDataChanged();
        }
    }
}
