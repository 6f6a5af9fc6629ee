/*
 * Shows a localized label in a TextBox-derived control that stays disabled and unfocusable unless
 * its definition enables it. Definition, Device and Logger are set first; Initialize applies the
 * label through ApplyLabels, then sets width, weight, alignment, margin, background and the
 * enabled state, and subscribes to the resource provider's language-change event. ApplyLabels
 * reruns whenever the language changes. Enabled maps directly to the base IsEnabled, and both
 * Enabled and Visible marshal cross-thread writes onto the dispatcher.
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
    public class StaticTextBox : TextBox, SOLRELIO.UI.IControl, IDisposable
      {
        /// <summary>
        /// Backing delegate for the PropertyChanged event; it is raised only through
        /// OnPropertyChanged.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;
        public bool _Visible;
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
        /// Unlike the text block, no XAML is loaded here: the control is the TextBox itself. It is
        /// kept out of focus and tab navigation.
        /// </summary>
        public StaticTextBox()
        {
            this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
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


        public SOLRELIO.Common.ControlDefinition Definition { get; set; }

        public UI.IWidgetController Controller{get;set;}

        public Device.IClientDevice Device { get; set; }
        
        

        /// <summary>
        /// Reads and writes the TextBox's own IsEnabled, so this value affects input and the
        /// disabled appearance directly.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return base.IsEnabled;
            }
            set {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(() => { base.IsEnabled = value; });
                    return;
                }
                base.IsEnabled = value;
            }
        }
       
        public bool Visible {
            get { return _Visible; }
            // The flag is stored on the calling thread, and Visibility is changed on the
            // dispatcher thread; false collapses the control.
            set {
                _Visible = value;
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(() => { this.Visibility = value? Visibility.Visible: Visibility.Collapsed; });
                    return;
                }
                this.Visibility = value? Visibility.Visible: Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Writes the localized Definition.Label into the TextBox's Text, with four spaces for each
        /// TabIndent level (TabIndent 3 gives twelve). It logs and returns when Definition, Device
        /// or its resource provider is null.
        /// </summary>
        public void ApplyLabels()
        {
            if (Definition == null)
            {
                Logger.Error("StaticTextBox:: ApplyLabels : Failed to apply label. Definition is Null");
                return;
            }
            if (Device == null || Device.ResourceProvider == null)
            {
                Logger.Error("StaticTextBox:: ApplyLabels : Device Or Device.ResourceProvider is Null");
                return;
            }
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
                Text = builder.ToString();
            }
            else
            {
                Text = Device.ResourceProvider.GetString(Definition.Label);
            }
            this.DataContext = this;
        }

        /// <summary>
        /// The fixed (1,5,1,5) margin and the label are applied before the definition type is
        /// checked, so a definition that is not a StaticTextBlockDefinition still gets its text.
        /// All later settings need the typed definition.
        /// </summary>
        public void Initialize()
        {
            if (Definition == null)
            {
                Logger.Error("StaticTextBox:: Initialize : Failed to initialize. Definition is Null");
                return;
            }
            this.Margin = new System.Windows.Thickness(1, 5, 1, 5);
            this.ApplyLabels();

            StaticTextBlockDefinition staticTextBlockDefinition = Definition as StaticTextBlockDefinition;

            if (staticTextBlockDefinition == null)
            {
                Logger.Error(string.Format("StaticTextBox:: Initialize : Failed to typecast Control definition {0} to Static TextBlock definition. Static TextBlock Definition is Null", Definition));
                return;
            }

            // -1 means no width is configured, so the current Width is kept.
            this.Width = staticTextBlockDefinition.Width != -1 ? staticTextBlockDefinition.Width :this.Width;            

            // The box starts disabled with a 220-pixel minimum width; Enabled is set again from
            // Definition.Enabled further down, and that later value is what remains.
            this.IsEnabled = false;
            this.MinWidth = 220;

            SetFontWeight(staticTextBlockDefinition);

            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            SetHorizontalAlignment(staticTextBlockDefinition.TextAlignment);

            this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            SetVerticalAlignment(staticTextBlockDefinition.VerticalAlignment);

            // Replaces the (1,5,1,5) margin only if the definition's margin string parses
            // completely.
            SetMargin(staticTextBlockDefinition);

            SetBackGround();

            Enabled = Definition.Enabled;

            // The handler added here is removed in Dispose.
            if (Device != null && Device.ResourceProvider != null)
            {
                Device.ResourceProvider.LanguageChanged += new Localization.LanguageChangedDelegate(ResourceProviderLanguageChanged);
            }
           
        }

        /// <summary>
        /// BrushConverter accepts colour names or hex strings such as "#FF00FF00" and turns them
        /// into a solid brush; an empty Background keeps the TextBox default.
        /// </summary>
        private void SetBackGround()
        {
            if (Definition !=null && !string.IsNullOrEmpty(Definition.Background))
            {
                System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
                System.Windows.Media.Brush brush = (System.Windows.Media.Brush)converter.ConvertFromString(Definition.Background);
                this.Background = brush;
            }
        }
        /// <summary>
        /// Unlike the text block, matching here is case-sensitive: "Bold" sets the weight, but
        /// "bold" leaves it unchanged.
        /// </summary>
        private void SetFontWeight(StaticTextBlockDefinition staticTextDefinition)
        {
            switch (staticTextDefinition.FontWeight)
            {
                case ("Normal"):
                    {
                        this.FontWeight = System.Windows.FontWeights.Normal;
                        break;
                    }
                case ("SemiBold"):
                    {
                        this.FontWeight = System.Windows.FontWeights.SemiBold;
                        break;
                    }
                case ("Bold"):
                    {
                        this.FontWeight = System.Windows.FontWeights.Bold;
                        break;
                    }
            }
        }

        /// <summary>
        /// Unknown or empty values keep the Center alignment that Initialize sets first.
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
        /// Unknown or empty values keep the Center alignment set just before the call.
        /// </summary>
        private void SetVerticalAlignment(string vAlignment)
        {
            if (!string.IsNullOrEmpty(vAlignment))
            {
                switch (vAlignment.ToLower())
                {
                    case ("center"):
                        {
                            this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                            break;
                        }
                    case ("bottom"):
                        {
                            this.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                            break;
                        }
                    case ("top"):
                        {
                            this.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            break;
                        }
                    case ("stretch"):
                        {
                            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Applies the margin all or nothing. If there are fewer than four non-empty
        /// comma-separated parts, or any part fails to parse, it logs and returns, keeping the
        /// earlier (1,5,1,5). For example, "2,4,2,4" gives Thickness(2,4,2,4), while "2,x,2,4"
        /// changes nothing.
        /// </summary>
        private void SetMargin(ControlDefinition ctrlDefinition)
        {
            if (ctrlDefinition == null || string.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                Logger.Debug("StaticTextBox::SetMargin: Failed to set Margin. No Margin definitions found");
                return;
            }
            double left, top, right, bottom = 0;
            string[] stringArr = ctrlDefinition.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            if (stringArr.Count() < 4)
            {
                Logger.Debug("StaticTextBox::SetMargin: Failed to set Margin. Margin definition is invalid");
                return;
            }
            if (!Double.TryParse(stringArr[0], out left)){
                Logger.Debug(string.Format("StaticTextBox::SetMargin: Failed to set Margin. Left margin data {0} is invalid", stringArr[0]));
                return;
            }
            if (!Double.TryParse(stringArr[1], out top))
            {
                Logger.Debug(string.Format("StaticTextBox::SetMargin: Failed to set Margin. Top margin data {0} is invalid", stringArr[1]));
                return;
            }
            if (!Double.TryParse(stringArr[2], out right))
            {
                Logger.Debug(string.Format("StaticTextBox::SetMargin: Failed to set Margin. Right margin data {0} is invalid", stringArr[2]));
                return;
            }

            if (!Double.TryParse(stringArr[3], out bottom))
            {
                Logger.Debug(string.Format("StaticTextBox::SetMargin: Failed to set Margin. Bottom margin data {0} is invalid", stringArr[3]));
                return;
            }

            this.Margin = new System.Windows.Thickness(left, top, right, bottom);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Detaches the language-change handler and drops the Device reference. Removing a newly
        /// created delegate works because delegates compare equal by target and method, so it
        /// matches the one added in Initialize.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Device != null)
                {
                    if (Device.ResourceProvider != null)
                    {
                        Device.ResourceProvider.LanguageChanged -= new Localization.LanguageChangedDelegate(ResourceProviderLanguageChanged);
                    }
                    Device = null;
                }
            }
        }


        /// <summary>
        /// Runs ApplyLabels again so the box shows the label in the newly selected language.
        /// </summary>
        void ResourceProviderLanguageChanged(string culture)
        {
            ApplyLabels();
        }

        #endregion
        /// <summary>
        /// Dispatcher.Invoke lets callers on other threads set the text; the call blocks until the
        /// UI thread has applied it. The next ApplyLabels replaces this text.
        /// </summary>
        public void SetLabelText(string text)
        {
            this.Dispatcher.Invoke(() =>{
                Text = text;
            });
        }

        /// <summary>
        /// Same effect as the language-change handler: the label is looked up again.
        /// </summary>
        public void OnCultureChanged(string culture)
        {
            ApplyLabels();
        }

        public void Close()
        {
           
        }
    }

   

}
