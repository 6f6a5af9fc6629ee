/*
 * Builds a clickable button from a ButtonDefinition held by the DataControl base. Initialize
 * copies the tooltip, margin, sizes, alignment, enabled and visible state onto the inner btn
 * element. It then sets the caption through ApplyLabels and hooks the click and language-change
 * events. A click disables the control, checks Definition, Device and Controller, and passes the
 * definition's Action string to Controller.ExecuteEvent, re-enabling the control in a finally
 * block. Caption and tooltip texts are resource keys resolved through Controller.ResourceProvider,
 * and Initialize needs Definition and Controller to be assigned before it runs.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Delegates;
using SOLRELIO.Localization;
using SOLRELIO.Util;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Implements the user control for displaying action button in the device HMI
    /// </summary>
    public partial class ButtonControl : DataControl
	{
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonControl"/> class.
        /// </summary>
        public ButtonControl()
		{
			this.InitializeComponent();
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public override void Initialize()
		{
            // Initialize stops with nothing applied when any dependency is missing, because the
            // tooltip and label lookups below dereference Controller.ResourceProvider without
            // checking it again.
            if (Definition == null || Controller == null || Controller.ResourceProvider == null)
            {
                _Log.Error("ButtonControl:: Initialize : Failed to Initialize. Definition OR Controller is Null", LogType.FILE);
                return;
            }

            // The as-cast yields null instead of throwing when the definition is some other
            // ControlDefinition type, so a mismatched configuration is only logged and the button
            // stays at its template defaults.
            ButtonDefinition btnDefinition = Definition as ButtonDefinition;
            if (btnDefinition == null)
            {
                _Log.Error(string.Format("ButtonControl:: Initialize : Failed to typecast Control definition {0} to Button definition. Button Definition is Null", Definition), LogType.FILE);
                return;
            }

            // Set the tooltip
            this.SetTooltip();

            // Set the Margin
            this.SetMargin(btnDefinition);

            // Set properties
            this.btn.Height = btnDefinition.Height > 0 ? btnDefinition.Height : this.btn.Height;
            // Zero or negative sizes keep whatever the XAML template set; for example Width 0
            // leaves btn.Width unchanged while Width 120 sets it to 120, and the same holds for
            // Height, MinWidth and MinHeight.
            this.btn.Width = btnDefinition.Width > 0 ? btnDefinition.Width : this.btn.Width;
            this.btn.MinWidth = btnDefinition.MinWidth > 0 ? btnDefinition.MinWidth : this.btn.MinWidth;
            this.btn.MinHeight = btnDefinition.MinHeight > 0 ? btnDefinition.MinHeight : this.btn.MinHeight;

            this.SetHorizontalAlignment(btnDefinition.HorizontalAlignment);
            this.SetVerticalAlignment(btnDefinition.VerticalAlignment);
            // Enabled and visibility come from the base Definition and are applied to this whole
            // control, not to the inner btn.
            this.IsEnabled = this.Definition.Enabled;
            this.Visible = this.Definition.Visible;

            // Making the definition the button's DataContext lets XAML bindings on btn read
            // definition properties directly.
            this.btn.DataContext = this.Definition;
            // IsDefault makes the WPF button act when Enter is pressed in its window.
            this.btn.IsDefault = btnDefinition.IsDefault;

			// Set the text as applicable.
			ApplyLabels();
           
			// Register data context events
            this.btn.Click += this.OnClick;
            // The culture hook is attached through Device's resource provider, while text lookups
            // use Controller's; without a Device the caption is set once and never refreshed.
            if (this.Device != null && this.Device.ResourceProvider != null)
			{
				this.Device.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(this.OnCultureChanged);				
			}
		}

		/// <summary>
		/// Closes this instance.
		/// </summary>
		public override void Close()
		{
		}

		#endregion

		#region Events

		/// <summary>
		/// Called when Culture is Changed.
		/// </summary>
		/// <param name="culture">new culture resource key</param>
        public override void OnCultureChanged(string culture)
        {
            // Only the caption is refreshed here; the tooltip keeps the string resolved during
            // Initialize.
            ApplyLabels();
        }

        /// <summary>
        /// To Unsubscribe from subscribed events
        /// </summary>
        /// <param name="disposable"></param>
        protected override void Dispose(bool disposable)
        {
            // Managed cleanup runs only for explicit disposal, but the base Dispose is called in
            // both cases.
            if (disposable)
            {
                this.btn.Click -= this.OnClick;
                
                // With Controller and Definition cleared, a later OnClick or ApplyLabels call logs
                // and returns without acting.
                if (Controller != null)
                {
                    Controller = null;
                }
                if (Definition != null)
                {
                    Definition = null;
                }
            }
            base.Dispose(disposable);
        }
  
        /// <summary>
        /// Picks the tooltip text in priority order: the control definition's Description, then the
        /// Description of the device variable that shares Definition.Name, otherwise a collapsed
        /// empty ToolTip so nothing pops up on hover.
        /// </summary>
        private void SetTooltip()
        {
            if (this.Device == null)
            {
                _Log.Error(string.Format("ButtonControl :: SetTooltip : Failed to set tooltip for definition {0}. Device is Null", this.Definition), LogType.FILE);
                return;
            }

            var infoDef = Device.GetVariableDefinition(Definition.Name);
            if (!string.IsNullOrEmpty(Definition.Description))
            {
                btn.ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
            }
            else if (infoDef != null && !string.IsNullOrEmpty(infoDef.Description))
            {
                btn.ToolTip = Controller.ResourceProvider.GetString(infoDef.Description);
            }
            else
            {
                ToolTip tip = new ToolTip();
                tip.Visibility = Visibility.Collapsed;
                btn.ToolTip = tip;
            }
        }

        /// <summary>
        /// Margin is read as comma-separated numbers in left, top, right, bottom order, matching
        /// the Thickness constructor; "5,10,5,0" gives Thickness(5,10,5,0). Empty entries are
        /// dropped before counting, so "5,,10,5,0" also yields four values. Values after the fourth
        /// are ignored, and any unparsable value leaves the margin unchanged.
        /// </summary>
        private void SetMargin(ControlDefinition ctrlDefinition)
        {
            if (string.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                _Log.Debug("ButtonControl::SetMargin: Failed to set Margin. No Margin definitions found", LogType.FILE);
                return;
            }

            var top = 0.0;
            var left = 0.0;
            var bottom = 0.0;
            var right = 0.0;

            string[] margin = ctrlDefinition.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (Enumerable.Count(margin) < 4)
            {
                _Log.Debug("ButtonControl::SetMargin: Failed to set Margin for Control Definition {0}. Margin definition is invalid", LogType.FILE);
                return;
            }

            if (!double.TryParse(margin[0], out left))
            {
                _Log.Debug(string.Format("ButtonControl::SetMargin: Failed to set Margin for Control Definition {0}. Left margin data is invalid", margin[0]), LogType.FILE);
                return;
            }
            if (!double.TryParse(margin[1], out top))
            {
                _Log.Debug(string.Format("ButtonControl::SetMargin: Failed to set Margin for Control Definition {0}. Top margin data is invalid", margin[1]), LogType.FILE);
                return;
            }
            if (!double.TryParse(margin[2], out right))
            {
                _Log.Debug(string.Format("ButtonControl::SetMargin: Failed to set Margin for Control Definition {0}. Right margin data is invalid", margin[2]), LogType.FILE);
                return;
            }
            if (!double.TryParse(margin[3], out bottom))
            {
                _Log.Debug(string.Format("ButtonControl::SetMargin: Failed to set Margin for Control Definition {0}. Bottom margin data is invalid", margin[3]), LogType.FILE);
                return;
            }
            this.btn.Margin = new Thickness(left, top, right, bottom);
        }

		/// <summary>
		/// Executes the Action if button is clicked
		/// </summary>
		private void OnClick(object sender, RoutedEventArgs e)
        {
            // At this stage, just disable the button until the user action is executed.
            this.IsEnabled = false;
            // Disabling the control first blocks repeated clicks while the handler runs; the
            // finally block re-enables it after every early return and also if ExecuteEvent
            // throws.
            try
            {

            if (Definition == null)
            {
                _Log.Error("ButtonControl:: OnClick : Button click event failed. Definition is Null", LogType.FILE);
                return;
            }

            if (this.Device == null || Controller == null)
            {
                _Log.Error("ButtonControl:: OnClick : Button click event failed. Device or Controller is Null", LogType.FILE);
                return;
            }

            ButtonDefinition btnDefinition = Definition as ButtonDefinition;
            if (btnDefinition == null)
            {
                _Log.Error(string.Format("ButtonControl:: OnClick : Failed to typecast Control definition {0} to Button definition. Button Definition is Null", Definition), LogType.FILE);
                return;
            }
            // Focus moves to the button before the action runs, so the element that had focus
            // loses it first and any binding it updates on LostFocus is committed.
            btn.Focus();

            // An empty Action is logged and nothing executes, though the control is still
            // re-enabled by the finally block.
            if (string.IsNullOrEmpty(btnDefinition.Action))
            {
                _Log.Error(string.Format("ButtonControl:: OnClick : Button click event failed for definition {0}. Button action is null or empty", Definition.Name), LogType.FILE);
                return;
            }
			
            //Execute the command
			Controller.ExecuteEvent(btnDefinition.Action);
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        private void ResourceProviderLanguageChanged(string culture)
        {
            ApplyLabels();
            this.SetToolTip();
        }         

        /// <summary>
        /// Gets the label for the control from Controller and set the values
        /// </summary>
         private void ApplyLabels()
        {
            // The caption prefers the device variable's Label over the definition's own Label, the
            // reverse of the tooltip's precedence; both are resource keys passed to
            // Controller.ResourceProvider.
            if (Controller == null || Controller.ResourceProvider == null || Definition == null)
            {
                _Log.Error("ButtonControl:: ApplyLabels : Failed to apply label. Controller or Definition is Null", LogType.FILE);
                return;
            }

            if (this.Device == null)
            {
                _Log.Error(string.Format("ButtonControl :: SetLabel : Failed to set label for definition {0}. Device is Null", Definition), LogType.FILE);
                return;
            }

            var device = this.Device;
            var varDef = device.GetVariableDefinition(Definition.Name);
            if (varDef != null && !string.IsNullOrEmpty(varDef.Label))
            {
                this.btn.Content = Controller.ResourceProvider.GetString(varDef.Label);
            }
            else
            {
                this.btn.Content = Controller.ResourceProvider.GetString(Definition.Label);
            }
        }
		
		#endregion
	}
}
