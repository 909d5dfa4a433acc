// Replaces the maker's switch controls for the precision resistor panel: a contact drawn on a ButtonBase.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Pickering.Lxi.SFP.Components
{
    /// <summary>
    /// A switch that a click toggles; the drawing shows its contact open or closed.
    /// </summary>
    public class Switch : ButtonBase
    {
        /// <summary>
        /// Dependency Property for SwitchedOn.
        /// </summary>
        public static readonly DependencyProperty SwitchedOnDP = DependencyProperty.Register("SwitchedOn", typeof(bool), typeof(Switch),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public Switch()
        {
            MinWidth = 24;
            MinHeight = 20;
            IsEnabledChanged += (sender, e) => InvalidateVisual();
        }

        public bool SwitchedOn
        {
            get { return (bool)GetValue(SwitchedOnDP); }
            set { SetValue(SwitchedOnDP, value); }
        }

        protected override void OnClick()
        {
            SwitchedOn = !SwitchedOn;
            base.OnClick();
        }

        protected override void OnRender(DrawingContext dc)
        {
            Pen pen = new Pen(IsEnabled ? Brushes.Black : Brushes.Silver, 2);
            double y = ActualHeight / 2;
            Point left = new Point(4, y);
            Point right = new Point(ActualWidth - 4, y);

            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            dc.DrawEllipse(null, pen, left, 2, 2);
            dc.DrawEllipse(null, pen, right, 2, 2);
            // closed: the contact lies on the right terminal; open: it is lifted off it
            dc.DrawLine(pen, left, SwitchedOn ? right : new Point(right.X, Math.Max(y - (right.X - left.X) / 2, 1)));
        }
    }

    /// <summary>
    /// A switch drawn as a contact in a wire.
    /// </summary>
    public class WireSwitch : Switch
    {
        public WireSwitch()
        {
            MinWidth = 60;
        }
    }
}
