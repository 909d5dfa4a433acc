// Replaces the maker's knob control for the precision resistor panel: a plain dial drawn in OnRender.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Pickering.Lxi.SFP.Components
{
    /// <summary>
    /// Rotary knob. The user turns it by dragging round it with the mouse, with the mouse wheel and with the
    /// arrow keys, each step 10^PrecisionWeight, within Minimum..Maximum.
    /// </summary>
    public class Knob : Control
    {
        // the dial sweeps 270 degrees clockwise, from -135 (Minimum) to +135 (Maximum), 0 at the top
        private const double StartAngle = -135;
        private const double SweepAngle = 270;

        private bool labelMinimumExactly;
        private bool toolTipMode;

        /// <summary>
        /// Dependency Property for Value, NaN until a value is set.
        /// </summary>
        public static readonly DependencyProperty ValueDP = DependencyProperty.Register("Value", typeof(double), typeof(Knob),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender, OnValueChanged));

        public Knob()
        {
            MajorTicksCount = 11;
            SetMinAndMax(0, 100);
        }

        #region Properties

        public double Value
        {
            get { return (double)GetValue(ValueDP); }
            set { SetValue(ValueDP, value); }
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        /// <summary>
        /// The power of ten of one step.
        /// </summary>
        public int PrecisionWeight { get; set; }

        /// <summary>
        /// The power of ten that tick labels are rounded to.
        /// </summary>
        public int majorTickLabelsPrecisionWeight { get; set; }

        /// <summary>
        /// Count of labelled ticks around the dial.
        /// </summary>
        public int MajorTicksCount { get; set; }

        /// <summary>
        /// When on, the tooltip shows the value.
        /// </summary>
        public bool ToolTipMode
        {
            get
            {
                return toolTipMode;
            }
            set
            {
                toolTipMode = value;
                UpdateToolTip();
            }
        }

        #endregion

        #region Range

        /// <summary>
        /// Sets the range and works out PrecisionWeight from it.
        /// </summary>
        public void SetMinAndMax(double min, double max)
        {
            PrecisionWeight = (int)Math.Floor(Math.Log10(max - min)) - 1;
            majorTickLabelsPrecisionWeight = PrecisionWeight;
            updateMinAndMaxEffectively(min, max, true);
        }

        /// <summary>
        /// Sets the range keeping PrecisionWeight and the label precision, and redraws.
        /// </summary>
        /// <param name="labelMinimumExactly">whether the first label shows the minimum unrounded</param>
        public void updateMinAndMaxEffectively(double min, double max, bool labelMinimumExactly)
        {
            Minimum = min;
            Maximum = max;
            this.labelMinimumExactly = labelMinimumExactly;
            InvalidateVisual();
        }

        /// <summary>
        /// Redraws the marker at Value.
        /// </summary>
        public void UpdateMarker()
        {
            InvalidateVisual();
        }

        #endregion

        #region User input

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Focus();
            CaptureMouse();
            TurnTo(e.GetPosition(this));
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (IsMouseCaptured)
            {
                TurnTo(e.GetPosition(this));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            Turn(Math.Sign(e.Delta));
            e.Handled = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Right)
            {
                Turn(1);
            }
            else if (e.Key == Key.Down || e.Key == Key.Left)
            {
                Turn(-1);
            }
            else
            {
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Turns the knob by a count of steps.
        /// </summary>
        private void Turn(int steps)
        {
            SetUserValue((double.IsNaN(Value) ? Minimum : Value) + steps * Math.Pow(10, PrecisionWeight));
        }

        /// <summary>
        /// Turns the knob to the angle of a point of the dial.
        /// </summary>
        private void TurnTo(Point point)
        {
            double angle = Math.Atan2(point.X - ActualWidth / 2, ActualHeight / 2 - point.Y) * 180 / Math.PI;
            double fraction = Math.Min(Math.Max((angle - StartAngle) / SweepAngle, 0), 1);
            SetUserValue(Minimum + fraction * (Maximum - Minimum));
        }

        private void SetUserValue(double value)
        {
            Value = Math.Min(Math.Max(RoundToWeight(value, PrecisionWeight), Minimum), Maximum);
        }

        #endregion

        #region Drawing

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Knob)d).UpdateToolTip();
        }

        private void UpdateToolTip()
        {
            ToolTip = toolTipMode && !double.IsNaN(Value) ? Value.ToString(CultureInfo.CurrentCulture) : null;
        }

        protected override void OnRender(DrawingContext dc)
        {
            double radius = Math.Min(ActualWidth, ActualHeight) / 2 - 20;
            if (radius <= 0)
                return;
            Point center = new Point(ActualWidth / 2, ActualHeight / 2);
            Pen pen = new Pen(Brushes.DimGray, 2);

            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            dc.DrawEllipse(Brushes.Gainsboro, pen, center, radius, radius);

            for (int i = 0; i < MajorTicksCount; i++)
            {
                double fraction = MajorTicksCount > 1 ? (double)i / (MajorTicksCount - 1) : 0;
                double label = Minimum + fraction * (Maximum - Minimum);
                if (i > 0 || !labelMinimumExactly)
                    label = RoundToWeight(label, majorTickLabelsPrecisionWeight);

                FormattedText text = new FormattedText(label.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface("Segoe UI"), 9, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                dc.DrawLine(pen, PointOnDial(center, radius, fraction), PointOnDial(center, radius + 4, fraction));
                dc.DrawText(text, PointOnDial(center, radius + 12, fraction) - new Vector(text.Width / 2, text.Height / 2));
            }

            if (!double.IsNaN(Value) && Maximum > Minimum)
            {
                double fraction = Math.Min(Math.Max((Value - Minimum) / (Maximum - Minimum), 0), 1);
                dc.DrawLine(new Pen(Brushes.Red, 3), PointOnDial(center, radius * 0.3, fraction), PointOnDial(center, radius * 0.9, fraction));
            }
        }

        private static Point PointOnDial(Point center, double distance, double fraction)
        {
            double angle = (StartAngle + fraction * SweepAngle) * Math.PI / 180;
            return new Point(center.X + distance * Math.Sin(angle), center.Y - distance * Math.Cos(angle));
        }

        #endregion

        /// <summary>
        /// Rounds the value to a multiple of 10^precisionWeight.
        /// </summary>
        private static double RoundToWeight(double value, int precisionWeight)
        {
            if (precisionWeight <= 0)
                return Math.Round(value, -precisionWeight);

            double powered = Math.Pow(10, precisionWeight);
            return Math.Round(value / powered) * powered;
        }
    }
}
