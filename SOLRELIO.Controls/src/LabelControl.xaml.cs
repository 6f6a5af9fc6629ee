/*
 * Displays a data value with its label and unit, laying the three parts out according to the
 * definition subtype. Initialize picks ControlType from whether the definition is a
 * LabelDefinition, LineLabelDefinition or WaveLabelDefinition, then ApplyControlState moves the
 * Label, Text and Unit elements to grid cells for that style. Culture changes only re-apply the
 * labels.
 */
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for LabelControl.xaml
    /// </summary>
    public partial class LabelControl : DataControl
    {
        public LabelControl()
        {
            InitializeComponent();
        }

        public override void Initialize()
        {
            base.Initialize();

            if (Definition == null)
            {
                _Log.Error("LabelControl:: Initialize : Failed to initialize. Definition is Null");
                return;
            }

            ApplyLabels();

            // Hides the unit when the definition turns ShowUnit off; otherwise the unit keeps its
            // current visibility.
            Unit.Visibility = !Definition.ShowUnit ? Visibility.Collapsed : Unit.Visibility;

            // SetDefinitionType must run before ApplyControlState, because the switch reads the
            // ControlType it sets; a definition of none of the three types leaves ControlType as
            // it was.
            SetDefinitionType();
            SetMargin(Definition);
            ApplyControlState();

            // -1 keeps the label's current width; any other value replaces it.
            Label.Width = Definition.Width != -1 ? Definition.Width : Label.Width;
            DataContext = this;
        }

        private void SetDefinitionType()
        {
            if (Definition is LabelDefinition)
            {
                ControlType = ControlStyle.Plain;
                LabelDefinition labelDef = Definition as LabelDefinition;
                SetMargin(labelDef);
                return;
            }

            if (Definition is LineLabelDefinition)
            {
                ControlType = ControlStyle.Line;
                return;
            }

            if (Definition is WaveLabelDefinition)
            {
                ControlType = ControlStyle.Wave;
                return;
            }
        }

        protected override void ApplyControlState()
        {
            switch (ControlType)
            {
                case ControlStyle.Line:
                    SetLineStyle();
                    return;
                case ControlStyle.Wave:
                    SetWaveStyle();
                    return;
                case ControlStyle.Plain:
                    SetPlainStyle();
                    return;
                case ControlStyle.TextUnit:
                    return;
                default:
                    return;
            }
        }

        private void SetWaveStyle()
        {
            // Wave puts Label across all three columns of row 0, with Text and Unit side by side
            // beneath it in columns 0 and 1.
            Grid.SetRow(Label, 0);
            Grid.SetColumn(Label, 0);
            Grid.SetColumnSpan(Label, 3);

            Grid.SetColumn(Text, 0);
            Grid.SetRow(Text, 1);

            Grid.SetColumn(Unit, 1);
            Grid.SetRow(Unit, 1);
        }

        private void SetLineStyle()
        {
            // Line keeps everything on row 0, with Text in column 1 and Unit in column 2.
            Grid.SetColumn(Text, 1);
            Grid.SetRow(Text, 0);

            Grid.SetColumn(Unit, 2);
            Grid.SetRow(Unit, 0);
        }

        private void SetPlainStyle()
        {
            Label.Visibility = Visibility.Visible;
            Text.Visibility = Visibility.Visible;
            // Unit visibility is recomputed from ShowUnit, so a plain label shows the unit
            // whenever ShowUnit is true, even if it was collapsed earlier.
            Unit.Visibility = Definition != null && !Definition.ShowUnit ? Visibility.Collapsed : Visibility.Visible;
        }

        public override void OnCultureChanged(string culture)
        {
            // Only the labels are refreshed; the base culture handler is not called here.
            ApplyLabels();
        }

        public override void Close()
        {
            base.Close();
        }
    }
}
