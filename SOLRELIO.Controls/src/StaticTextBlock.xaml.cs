/*
 * Shows a localized, read-only label inside a user control, with its text, size, weight, alignment
 * and margin taken from a control definition and strings looked up through the device's resource
 * provider. Definition, Device and Logger must be set before Initialize runs; Initialize fills in
 * the label through ApplyLabels, then lays out the inner text block and subscribes to the
 * provider's language-change event. When the language changes, and when OnCultureChanged is
 * called, the text is looked up again. Dispose detaches that handler and clears the references.
 * Enabled and Visible can be set from any thread: the work is marshalled onto the control's
 * dispatcher.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    public partial class StaticTextBlock : UserControl, IControl, IDisposable
    {
        /// <summary>
        /// Backing delegate for the PropertyChanged event; OnPropertyChanged invokes it only when
        /// at least one handler is attached.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;
        /// <summary>
        /// Backing field for Enabled; in this control it is only stored and is not mapped to any
        /// WPF property.
        /// </summary>
        public bool _Enabled;
        public bool _Visible;
       
        /// <summary>
        /// Explicit add/remove accessors route subscriptions to the protected _PropertyChanged
        /// field.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }
            remove
            {
                _PropertyChanged -= value;
            }
        }

        public ILogger Logger { get; set; }

        /// <summary>
        /// The control is kept out of focus and tab navigation because it only displays text.
        /// </summary>
        public StaticTextBlock()
        {
            InitializeComponent();
            this.VerticalAlignment = VerticalAlignment.Center;
            this.Focusable = false;
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.None);
        }

        protected void OnPropertyChanged(string info)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #region IControl


        public ControlDefinition Definition { get; set ; }

        public IWidgetController Controller { get; set; }

        public IClientDevice Device { get ; set ; }

        public bool Enabled
        {
            get { return _Enabled; }
            // Off the UI thread the write is done synchronously through Dispatcher.Invoke, so the
            // caller sees the new value once the setter returns.
            set {
                if (!this.Dispatcher.CheckAccess()) {
                    this.Dispatcher.Invoke(() => { _Enabled = value; });
                    return;
                }

                _Enabled = value;
            }
        }

        public bool Visible
        {
            get { return _Visible; }
            // The flag is stored on the calling thread, but Visibility is a dependency property
            // and is changed only on the dispatcher thread; false maps to Collapsed, which also
            // frees the layout space.
            set
            {
                _Visible = value;
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(() => { this.Visibility = value? Visibility.Visible: Visibility.Collapsed; });
                    return;
                }
                this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Looks up Definition.Label through the device's resource provider and writes it into
        /// txtStaticText. It is called by Initialize and again on every language change, so it must
        /// be repeatable. It logs and returns early when Definition, Device or the provider is
        /// null.
        /// </summary>
        public virtual void ApplyLabels()
        {
            if (Definition == null)
            {
                Logger.Error("StaticTextBlock:: ApplyLabels : Failed to apply label. Definition is Null");
                return;
            }

            if (Device == null || Device.ResourceProvider == null)
            {
                Logger.Error("StaticTextBox:: ApplyLabels : Device Or Device.ResourceProvider is Null");
                return;
            }
            
            // Each indent level adds four spaces before the label; for example, TabIndent 2 gives
            // eight spaces followed by the localized string. A zero or negative indent takes the
            // plain branch.
            if (Definition.TabIndent > 0)
            {
                var i = Definition.TabIndent;
                var builder = new System.Text.StringBuilder();

                for (; ; )
                {
                    if (i == 0) break;
                    builder.Append("    ");
                    i--;
                }
                builder.Append(this.Device.ResourceProvider.GetString(Definition.Label));
                txtStaticText.Text = builder.ToString();
            }
            else if (Device != null && Device.ResourceProvider != null)
            {
                txtStaticText.Text = Device.ResourceProvider.GetString(Definition.Label);
            }

            // Makes the control its own data context, so bindings in the XAML resolve against this
            // instance.
            this.DataContext = this;
        }

        /// <summary>
        /// Sets up the control from its definition. It stops after logging if Definition is null or
        /// is not a StaticTextBlockDefinition. The label is applied first, and each layout property
        /// then gets a default that a recognised definition value can override.
        /// </summary>
        public void Initialize()
        {
            if (Definition == null)
            {
                Logger.Error("StaticTextBox:: Initialize : Failed to initialize. Definition is Null");
                return;
            }

            StaticTextBlockDefinition staticTextBlockDefinition = Definition as StaticTextBlockDefinition;

            if (staticTextBlockDefinition == null)
            {
                Logger.Error(string.Format("StaticTextBlock:: Initialize : Failed to typecast Control definition {0} to Static TextBlock definition. Static TextBlock Definition is Null", Definition));
                return;
            }

            ApplyLabels();
            
            // A definition width of -1 means "not set", so the text block takes the control's own
            // Width.
            txtStaticText.Width = staticTextBlockDefinition.Width != -1 ? staticTextBlockDefinition.Width :
                this.Width;

            // "true" is matched case-insensitively and turns wrapping on; any other non-empty
            // value turns it off, and an empty value leaves the XAML setting in place.
            if (!string.IsNullOrEmpty(staticTextBlockDefinition.TextWrapping) &&
                staticTextBlockDefinition.TextWrapping.ToLower() == "true")
            {
                txtStaticText.TextWrapping = TextWrapping.Wrap;
            }
            else if (!string.IsNullOrEmpty(staticTextBlockDefinition.TextWrapping))
            {
                txtStaticText.TextWrapping = TextWrapping.NoWrap;
            }
            SetFontWeight(staticTextBlockDefinition);
            // A font size of 0 falls back to 10pt, which FontSizeConverter turns into
            // device-independent pixels: 10 × 96 / 72 ≈ 13.33.
            this.FontSize = staticTextBlockDefinition.FontSize != 0 ?
                staticTextBlockDefinition.FontSize : (double)(new System.Windows.FontSizeConverter().ConvertFrom("10pt"));

            // Center is assigned first so that an empty or unrecognised alignment string still
            // ends up centred; the helper below overrides it only for known values.
            this.HorizontalAlignment =System.Windows.HorizontalAlignment.Center;
            SetHorizontalAlignment(staticTextBlockDefinition.TextAlignment);

            this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            SetVerticalAlignment(staticTextBlockDefinition.VerticalAlignment);

            // Uses the parsed definition margin when a margin string is present, otherwise a
            // default of 3 on the left, 0 on top, 1 on the right and 0 at the bottom.
            this.Margin = !string.IsNullOrEmpty(staticTextBlockDefinition.Margin) ?
                this.SetMargin(staticTextBlockDefinition) : new System.Windows.Thickness(3, 0, 1, 0);
           
            SetBackGround();

            // This handler keeps the label in the current language; Dispose removes it again.
            if (Device != null && Device.ResourceProvider != null)
            {
                Device.ResourceProvider.LanguageChanged += new Localization.LanguageChangedDelegate(ResourceProviderLanguageChanged);
            }
        }

        private void SetBackGround()
        {
        }
        /// <summary>
        /// Matching is case-insensitive; any value other than normal, semibold or bold leaves the
        /// inherited font weight unchanged.
        /// </summary>
        private void SetFontWeight(StaticTextBlockDefinition staticTextDefinition)
        {
            switch (staticTextDefinition.FontWeight.ToLower())
            {
                case ("normal"):
                    {
                        this.FontWeight = System.Windows.FontWeights.Normal;
                        break;
                    }
                case ("semibold"):
                    {
                        this.FontWeight = System.Windows.FontWeights.SemiBold;
                        break;
                    }
                case ("bold"):
                    {
                        this.FontWeight = System.Windows.FontWeights.Bold;
                        break;
                    }
            }
        }

        /// <summary>
        /// Unknown or empty values leave the alignment set earlier by Initialize, which is Center.
        /// </summary>
        private void SetHorizontalAlignment(string hAlignment)
        {
            if (!string.IsNullOrEmpty(hAlignment))
            {
                switch (hAlignment.ToLower())
                {
                    case ("center"):
                        {
                            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                            break;
                        }
                    case ("left"):
                        {
                            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            break;
                        }
                    case ("right"):
                        {
                            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                            break;
                        }
                    case ("stretch"):
                        {
                            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Unknown or empty values keep the Center default that Initialize assigns first.
        /// </summary>
        private void SetVerticalAlignment(string vAlignment)
        {
            if (!string.IsNullOrEmpty(vAlignment))
            {
                switch (vAlignment.ToLower())
                {
                    case ("bottom"):
                        {
                            this.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                            break;
                        }
                    case ("center"):
                        {
                            this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                            break;
                        }
                    case ("stretch"):
                        {
                            this.VerticalAlignment =  System.Windows.VerticalAlignment.Stretch;
                            break;
                        }
                    case ("top"):
                        {
                            this.VerticalAlignment =  System.Windows.VerticalAlignment.Top;
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Parses a comma-separated "left,top,right,bottom" string. Empty entries are dropped
        /// before counting, so "5,,2,5" has only three parts and returns the default (3,0,1,0). A
        /// part that does not parse is only logged: TryParse sets it to 0, so "5,x,5,2" becomes
        /// (5,0,5,2).
        /// </summary>
        private System.Windows.Thickness SetMargin(ControlDefinition ctrlDefinition)
        {
            if (string.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                Logger.Debug("StaticTextBlock::SetMargin: Failed to set Margin. No Margin definitions found");
            }
            double left, top, right, bottom = 0;
            string[] stringArr = ctrlDefinition.Margin.Split(new string[] { ","},StringSplitOptions.RemoveEmptyEntries);

            if (stringArr.Count() < 4)
            {
                Logger.Debug(string.Format("StaticTextBlock::SetMargin: Failed to set Margin for Control Definition {0}. Margin definition is invalid", ctrlDefinition.Name));
                return new System.Windows.Thickness(3, 0, 1, 0);
            }

            if (!Double.TryParse(stringArr[0], out left))
                Logger.Debug(string.Format("StaticTextBlock::SetMargin: Failed to set Margin for Control Definition {0}. Left margin data {1} is invalid",ctrlDefinition.Name, stringArr[0]));
            if (!Double.TryParse(stringArr[1], out top))
                Logger.Debug(string.Format("StaticTextBlock::SetMargin: Failed to set Margin for Control Definition {0}. Top margin data {1} is invalid", ctrlDefinition.Name, stringArr[1]));
            if (!Double.TryParse(stringArr[2], out right))
                Logger.Debug(string.Format("StaticTextBlock::SetMargin: Failed to set Margin for Control Definition {0}. Right margin data {1} is invalid", ctrlDefinition.Name, stringArr[2]));
            if (!Double.TryParse(stringArr[3], out bottom))
                Logger.Debug(string.Format("StaticTextBlock::SetMargin: Failed to set Margin for Control Definition {0}. Bottom margin data {1} is invalid", ctrlDefinition.Name, stringArr[3]));
            
            return new System.Windows.Thickness(left,top,right,bottom);
        }

        /// <summary>
        /// Handler for the resource provider's LanguageChanged event; it looks the label up again
        /// in the new culture.
        /// </summary>
        void ResourceProviderLanguageChanged(string culture)
        {
            ApplyLabels();
        }
        
        /// <summary>
        /// Dispatcher.Invoke makes this callable from any thread; it blocks until the UI thread has
        /// written the text. Text set here is replaced by the localized label the next time
        /// ApplyLabels runs.
        /// </summary>
        public void SetLabelText(string text)
        {
            this.Dispatcher.Invoke(() =>
            {
                txtStaticText.Text = text;
            });
        }

        public void Close()
        {
          
        }

        /// <summary>
        /// GC.SuppressFinalize follows the standard dispose pattern, so no finalizer runs for this
        /// object after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Unsubscribes from the provider's LanguageChanged event so the provider no longer holds
        /// this control alive. It then clears Device, Controller, Logger and Definition; after
        /// that, any method that logs or reads the definition cannot run.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Device != null)
                {
                    if (Device.ResourceProvider != null)
                    {
                        Device.ResourceProvider.LanguageChanged -= ResourceProviderLanguageChanged;
                    }
                    Device = null;
                }
                Controller = null;
                Logger = null;
                Definition = null;
               
            }
        }


        /// <summary>
        /// Same effect as a LanguageChanged notification: the label is looked up again.
        /// </summary>
        public void OnCultureChanged(string culture)
        {
            ApplyLabels();
        }

        #endregion
    }

   

}
