/*
 * A DataControl that shows a value with an optional unit, styled from its Definition. Initialize
 * runs after construction and applies the background, text alignment, width, margin and unit
 * visibility, then binds the control to itself. A culture change reapplies the labels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SOLRELIO.Util;
using SOLRELIO.Client;




namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for ValueText.xaml
    /// </summary>
    public partial class ValueText : DataControl
    {

       
        /// <summary>
        /// No arg Constructor
        /// </summary>
	    public ValueText()
	    {
		    InitializeComponent();
	    }

        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            ApplyLabels();

        }

        /// <summary>
        /// Initialize this Control
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            
            // Without a Definition, setup stops after base initialization, so layout keeps the
            // XAML defaults and DataContext stays unset.
            if (this.Definition == null)
            {
                Logger.Error("ValueText::Initialize : Failed to initialize. Definition is Null", LogType.CONFIG);
                return;
            }

            
            SetBackGround();
            SetTextAlignment();

            // -1 means no configured width: a Width of 120 sets the grid to 120, while -1 keeps
            // its current width.
            this.grid.Width = (this.Definition.Width != -1) ? this.Definition.Width : this.grid.Width;
            SetMargin(this.Definition);


            if (!this.Definition.ShowUnit)
            {
                this.Unit.Visibility = Visibility.Collapsed;
            }
            else
            {
                // With a unit shown, the grid is centred and col sizes to its content.
                this.grid.HorizontalAlignment = HorizontalAlignment.Center;
                 this.col.Width = new GridLength(1, GridUnitType.Auto);
                this.Unit.Visibility = Visibility.Visible;
            }
            

            // Bindings in the XAML resolve against this control's own properties.
            this.DataContext = this;
        }

        private void SetTextAlignment()
        {

            if (string.IsNullOrEmpty(this.Definition.TextAlignment)) 
                return;

            // Matching ignores case, so "Right" becomes "right"; any other value leaves the
            // alignment unchanged.
            string textAlignment = this.Definition.TextAlignment.ToLower() ;

            switch (textAlignment)
            {
                case "center":
                    this.Text.TextAlignment = TextAlignment.Center;
                    break;

                case "left":
                    this.Text.TextAlignment = TextAlignment.Left;
                    break;

                case "right":
                    this.Text.TextAlignment = TextAlignment.Right;
                    break;
            }
        }

        /// <summary>
        /// Changes the Background color 
        /// </summary>
        private void SetBackGround()
        {
            // BrushConverter accepts colour names or hex strings such as "#FF0000"; a string it
            // cannot parse throws.
            if (this.Definition != null && !string.IsNullOrEmpty(this.Definition.Background))
            {
                BrushConverter converter = new BrushConverter();
                Brush brush = (Brush)converter.ConvertFrom(this.Definition.Background);
                this.grid.Background = brush;
            }
        }

        public override void Close()
        {
            base.Close();
        }
    }
}
