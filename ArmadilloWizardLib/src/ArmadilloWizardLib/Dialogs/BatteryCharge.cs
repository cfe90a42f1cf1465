/*
 * Draws a battery-shaped gauge. Each property setter stores its value and calls Invalidate.
 * OnPaint then lays out the body and cap from the size and padding, fills the body up to the
 * clamped charge in the colour ChargeColor picks, outlines it, and can centre the unclamped
 * percentage text over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ArmadilloWizardLib.Dialogs
{
    /// <summary>
    /// Battery gauge: an outlined battery filled to CurrentChargePercentage (a fraction, 0.5 is
    /// half), in a colour chosen by the thresholds, with the percentage written over it.
    /// </summary>
    public class BatteryCharge : Control
    {
        #region Properties
        private Color _batteryColor = Color.Gainsboro;
        private Color _extremelyLowColor = Color.Red;
        private Color _lowColor = Color.Yellow;
        private Color _normalColor = Color.YellowGreen;
        private Color _fullyChargedColor = Color.Green;
        private double _thresholdExtremelyLow = 0.1;
        private double _thresholdLow = 0.45;
        private double _thresholdFullyCharged = 0.9;
        private double _currentChargePercentage = 0;
        private int _lineWidth = 1;
        private bool _showPercentage = true;

        /// <summary>
        /// Colour of the outline and of the empty part.
        /// </summary>
        public Color BatteryColor { get { return _batteryColor; } set { _batteryColor = value; Invalidate(); } }
        public Color ExtremelyLowColor { get { return _extremelyLowColor; } set { _extremelyLowColor = value; Invalidate(); } }
        public Color LowColor { get { return _lowColor; } set { _lowColor = value; Invalidate(); } }
        public Color NormalColor { get { return _normalColor; } set { _normalColor = value; Invalidate(); } }
        public Color FullyChargedColor { get { return _fullyChargedColor; } set { _fullyChargedColor = value; Invalidate(); } }
        public double ChargeThreshold_ExtremelyLow { get { return _thresholdExtremelyLow; } set { _thresholdExtremelyLow = value; Invalidate(); } }
        public double ChargeThreshold_Low { get { return _thresholdLow; } set { _thresholdLow = value; Invalidate(); } }
        public double ChargeThreshold_FullyCharged { get { return _thresholdFullyCharged; } set { _thresholdFullyCharged = value; Invalidate(); } }
        public int LineWidth { get { return _lineWidth; } set { _lineWidth = value; Invalidate(); } }
        public bool ShowPercentage { get { return _showPercentage; } set { _showPercentage = value; Invalidate(); } }

        /// <summary>
        /// May lie outside 0..1 (the caller computes it from the voltage); the fill is limited to
        /// the battery, the text shows the value as given.
        /// </summary>
        public double CurrentChargePercentage
        {
            get { return _currentChargePercentage; }
            set { _currentChargePercentage = value; Invalidate(); }
        }

        /// <summary>
        /// Colour of the filled part for the current charge.
        /// </summary>
        protected Color ChargeColor
        {
            get
            {
                // The checks run from the lowest band up and the first match wins. With the
                // defaults, 0.05 gives ExtremelyLowColor, 0.3 gives LowColor, 0.95 gives
                // FullyChargedColor and 0.6 gives NormalColor; a negative charge also lands in the
                // first band.
                if (_currentChargePercentage <= _thresholdExtremelyLow) return _extremelyLowColor;
                if (_currentChargePercentage <= _thresholdLow) return _lowColor;
                // This test comes after the low bands, so if ChargeThreshold_FullyCharged is at or
                // below ChargeThreshold_Low, a charge in the low band still gets LowColor.
                if (_currentChargePercentage >= _thresholdFullyCharged) return _fullyChargedColor;
                return _normalColor;
            }
        }
        #endregion

        public BatteryCharge()
        {
            // UserPaint hands all drawing to OnPaint, and double buffering keeps the frequent
            // Invalidate repaints from flickering. ResizeRedraw repaints the whole control on
            // resize, so the layout is recomputed.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The body fills the padded area less a terminal cap on the right.
            Rectangle area = new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal - 1, Height - Padding.Vertical - 1);
            // The area is one pixel smaller because DrawRectangle draws one pixel past its
            // rectangle's width and height. Example with Width 100, Height 40 and no padding: area
            // is 99 by 39, capWidth is max(2, 6) = 6, body is 93 by 39, and the cap is 6 by 13 at
            // x 93, y 13.
            int capWidth = Math.Max(2, area.Height / 6);
            Rectangle body = new Rectangle(area.X, area.Y, area.Width - capWidth, area.Height);
            Rectangle cap = new Rectangle(body.Right, area.Y + area.Height / 3, capWidth, area.Height / 3);
            // A control too small for a body draws nothing, not even the cap.
            if (body.Width <= 0 || body.Height <= 0) return;

            // Only the fill is clamped: 1.3 fills the whole body and -0.2 leaves it empty.
            double fraction = Math.Max(0.0, Math.Min(1.0, _currentChargePercentage));
            // The width is truncated, so half charge on a 93-pixel body gives 46 pixels.
            Rectangle fill = new Rectangle(body.X, body.Y, (int)(body.Width * fraction), body.Height);

            // The fill is painted before the outline so the outline stays visible over it.
            using (SolidBrush b = new SolidBrush(ChargeColor))
            {
                e.Graphics.FillRectangle(b, fill);
            }
            using (Pen p = new Pen(_batteryColor, _lineWidth))
            {
                e.Graphics.DrawRectangle(p, body);
            }
            using (SolidBrush b = new SolidBrush(_batteryColor))
            {
                e.Graphics.FillRectangle(b, cap);
            }

            if (_showPercentage)
            {
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                using (SolidBrush b = new SolidBrush(ForeColor))
                {
                    // P0 multiplies by 100 and rounds to a whole percent in the current culture,
                    // so 0.456 reads 46 and 1.3 reads 130, each with the culture's percent sign.
                    e.Graphics.DrawString(_currentChargePercentage.ToString("P0"), Font, b, body, format);
                }
            }
        }
    }
}
