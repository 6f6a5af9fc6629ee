/*
 * Time spinner used by TimeControl (dtTime). Its look comes from the TimeUpDownStyle template in
 * TimeControl.xaml: a text box named PART_TextBox and two repeat buttons named
 * PART_IncreaseButton and PART_DecreaseButton. Value holds a DateTime shown as HH:mm:ss; the
 * buttons step the hour, minute or second under the caret, and typed text that parses as a time
 * becomes the new Value (set without replacing a binding on Value). Every change of Value raises
 * ValueChanged.
 */
namespace SOLRELIO.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;

    public class DateTimeUpDown : System.Windows.Controls.Control
    {
        /// <summary>
        /// The text form of Value.
        /// </summary>
        private const string _Format = "HH:mm:ss";

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(DateTimeUpDown),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnValuePropertyChanged)));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<object>), typeof(DateTimeUpDown));

        private System.Windows.Controls.TextBox _TextBox;
        private ButtonBase _IncreaseButton;
        private ButtonBase _DecreaseButton;

        /// <summary>
        /// True while the text box is being written from Value, so that text change is not parsed
        /// back.
        /// </summary>
        private bool _IsUpdatingText;

        public DateTimeUpDown()
        {
            // Handled here, after the buttons' own Click handlers in TimeControl have run.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        /// <summary>
        /// Gets or sets the shown time (a DateTime, or null for none).
        /// </summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets whether the user may type and spin; the time is always editable.
        /// </summary>
        public bool IsEditable
        {
            get { return true; }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_TextBox != null)
            {
                _TextBox.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(OnTextBoxTextChanged);
            }

            _TextBox = GetTemplateChild("PART_TextBox") as System.Windows.Controls.TextBox;
            _IncreaseButton = GetTemplateChild("PART_IncreaseButton") as ButtonBase;
            _DecreaseButton = GetTemplateChild("PART_DecreaseButton") as ButtonBase;

            if (_TextBox != null)
            {
                UpdateText();
                _TextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(OnTextBoxTextChanged);
            }
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeUpDown upDown = (DateTimeUpDown)d;
            upDown.UpdateText();
            upDown.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        /// <summary>
        /// Writes Value into the text box unless the text already reads as that time.
        /// </summary>
        private void UpdateText()
        {
            if (_TextBox == null || _IsUpdatingText)
            {
                return;
            }

            string text = (Value is DateTime) ? ((DateTime)Value).ToString(_Format) : string.Empty;
            if (_TextBox.Text != text)
            {
                _IsUpdatingText = true;
                _TextBox.Text = text;
                _IsUpdatingText = false;
            }
        }

        private void OnTextBoxTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            DateTime time;
            if (_IsUpdatingText || !DateTime.TryParse(_TextBox.Text, out time))
            {
                return;
            }

            if (!time.Equals(Value))
            {
                // The text stays as typed; Value follows it.
                _IsUpdatingText = true;
                SetCurrentValue(ValueProperty, time);
                _IsUpdatingText = false;
            }
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            int step = (e.OriginalSource == _IncreaseButton) ? 1 : (e.OriginalSource == _DecreaseButton) ? -1 : 0;
            if (step == 0 || !IsEnabled)
            {
                return;
            }

            DateTime time = (Value is DateTime) ? (DateTime)Value : DateTime.Today;
            int caret = (_TextBox != null) ? _TextBox.CaretIndex : 0;

            // HH:mm:ss - the caret in the first field steps hours, in the second minutes, else
            // seconds.
            if (caret < 3)
            {
                time = time.AddHours(step);
            }
            else if (caret < 6)
            {
                time = time.AddMinutes(step);
            }
            else
            {
                time = time.AddSeconds(step);
            }

            SetCurrentValue(ValueProperty, time);
            if (_TextBox != null)
            {
                _TextBox.CaretIndex = caret;
            }
        }
    }
}
