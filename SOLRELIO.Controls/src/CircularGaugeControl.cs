/*
 * The round dial of the Guage control (GuageText in PlainGuage.xaml). It draws a 270 degree scale
 * from the applied minimum to the applied maximum, a pointer at CurrentValue and the value as
 * text. MinValue and MaxValue take effect only through SetGuageScale: always for a fixed-limit
 * dial, and for a dial whose limits move (IsFixedLimit false) only when _CanApplyScale has been
 * raised. The pointer takes BelowOptimalRangeColor or AboveOptimalRangeColor when the value lies
 * outside the scale, else OptimalRangeColor. No pointer is drawn for NaN or while waiting for a
 * callback.
 */
namespace SOLRELIO.Controls
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;

    public class CircularGaugeControl : FrameworkElement
    {
        private const double _StartAngle = 135;
        private const double _SweepAngle = 270;

        private double _CurrentValue;
        private double _ScaleMin;
        private double _ScaleMax = 100;
        private bool _IsWaitingForCallback;

        /// <summary>
        /// Raised before SetGuageScale to let a dial whose limits move take the new MinValue and
        /// MaxValue; SetGuageScale lowers it again.
        /// </summary>
        public bool _CanApplyScale;

        public CircularGaugeControl()
        {
            IsFixedLimit = true;
            MaxValue = 100;
            OptimalRangeColor = BelowOptimalRangeColor = AboveOptimalRangeColor = DialTextColor = Colors.Black;
            MinWidth = MinHeight = 100;
        }

        /// <summary>
        /// Gets or sets the value the pointer shows; may be set from any thread.
        /// </summary>
        public double CurrentValue
        {
            get { return _CurrentValue; }
            set { _CurrentValue = value; Redraw(); }
        }

        public bool IsWaitingForCallback
        {
            get { return _IsWaitingForCallback; }
            set { _IsWaitingForCallback = value; Redraw(); }
        }

        /// <summary>
        /// Numeric format string of the value text, e.g. "0.00"; none gives the plain number.
        /// </summary>
        public string Formatter { get; set; }

        public bool IsFixedLimit { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public Color OptimalRangeColor { get; set; }

        public Color BelowOptimalRangeColor { get; set; }

        public Color AboveOptimalRangeColor { get; set; }

        public Color DialTextColor { get; set; }

        /// <summary>
        /// Applies MinValue and MaxValue to the drawn scale.
        /// </summary>
        public void SetGuageScale()
        {
            if (!IsFixedLimit && !_CanApplyScale)
            {
                return;
            }

            _ScaleMin = MinValue;
            _ScaleMax = MaxValue;
            _CanApplyScale = false;
            Redraw();
        }

        private void Redraw()
        {
            if (Dispatcher.CheckAccess())
            {
                InvalidateVisual();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(InvalidateVisual));
            }
        }

        private Point PointAt(Point center, double radius, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(center.X + radius * Math.Cos(radians), center.Y + radius * Math.Sin(radians));
        }

        private FormattedText MakeText(string text, double size)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), size, new SolidColorBrush(DialTextColor));
        }

        private string FormatValue(double value)
        {
            return string.IsNullOrEmpty(Formatter) ? value.ToString(CultureInfo.CurrentCulture) : value.ToString(Formatter, CultureInfo.CurrentCulture);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double size = Math.Min(ActualWidth, ActualHeight);
            if (size <= 0)
            {
                return;
            }

            Point center = new Point(ActualWidth / 2, ActualHeight / 2);
            double radius = size / 2 - 4;
            drawingContext.DrawEllipse(Brushes.DimGray, null, center, radius, radius);

            // The scale arc.
            double arcRadius = radius * 0.8;
            StreamGeometry arc = new StreamGeometry();
            using (StreamGeometryContext context = arc.Open())
            {
                context.BeginFigure(PointAt(center, arcRadius, _StartAngle), false, false);
                context.ArcTo(PointAt(center, arcRadius, _StartAngle + _SweepAngle), new Size(arcRadius, arcRadius), 0, true, SweepDirection.Clockwise, true, false);
            }
            drawingContext.DrawGeometry(null, new Pen(new SolidColorBrush(OptimalRangeColor), 4), arc);

            double fontSize = Math.Max(size / 12, 8);
            FormattedText minText = MakeText(FormatValue(_ScaleMin), fontSize);
            FormattedText maxText = MakeText(FormatValue(_ScaleMax), fontSize);
            Point minPoint = PointAt(center, arcRadius, _StartAngle);
            Point maxPoint = PointAt(center, arcRadius, _StartAngle + _SweepAngle);
            drawingContext.DrawText(minText, new Point(minPoint.X, minPoint.Y + 4));
            drawingContext.DrawText(maxText, new Point(maxPoint.X - maxText.Width, maxPoint.Y + 4));

            if (_IsWaitingForCallback || Double.IsNaN(_CurrentValue))
            {
                return;
            }

            // The pointer stops at the ends of the scale; its colour tells a value beyond them.
            Color pointerColor = OptimalRangeColor;
            double fraction = 0;
            if (_ScaleMax > _ScaleMin)
            {
                fraction = (_CurrentValue - _ScaleMin) / (_ScaleMax - _ScaleMin);
            }
            if (fraction < 0)
            {
                fraction = 0;
                pointerColor = BelowOptimalRangeColor;
            }
            else if (fraction > 1)
            {
                fraction = 1;
                pointerColor = AboveOptimalRangeColor;
            }

            Pen pointerPen = new Pen(new SolidColorBrush(pointerColor), 3);
            drawingContext.DrawLine(pointerPen, center, PointAt(center, arcRadius - 6, _StartAngle + fraction * _SweepAngle));
            drawingContext.DrawEllipse(pointerPen.Brush, null, center, 5, 5);

            FormattedText valueText = MakeText(FormatValue(_CurrentValue), fontSize * 1.5);
            drawingContext.DrawText(valueText, new Point(center.X - valueText.Width / 2, center.Y + radius * 0.4));
        }
    }
}
