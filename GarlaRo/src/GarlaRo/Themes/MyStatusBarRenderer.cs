/*
 * Paints a status strip in the current application theme, following the same hooks as the menu
 * renderer but falling back to system colors when no theme is set: ControlText for text and
 * separators, and Control for both gradient ends, which gives a flat background. Colors are read
 * from the shared theme manager on every paint. The strip background gradient is reversed relative
 * to item highlights: the strip runs from MenuBackBottomColor at the top to MenuBackTopColor at
 * the bottom, while pressed or selected items run from MenuBackTopColor downward.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GarlaRo.Themes
{
    public class MyStatusBarRenderer : System.Windows.Forms.ToolStripRenderer
    {
        // for gradient
        private int linearBrushAngle = 90;

        //Theme Manager
        private ApplicationThemeManager _themeManager = ThemeManagerFactory.GetApplicationThemeManager();

        public MyStatusBarRenderer()
        {
        }

        

        /// <summary>
        /// The system color is assigned first so that it applies when no theme exists; unlike the
        /// menu renderer, disabled items get no separate color here.
        /// </summary>
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // default color
            e.TextColor = SystemColors.ControlText;
            
            //Selected Theme Color
            if (_themeManager.CurrentTheme != null)
            {
                e.TextColor = _themeManager.CurrentTheme.MenuForeColor;   
            }
            base.OnRenderItemText(e);


            
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            //for min margin setting
            int minMargin = 10;

            Color _foreColor = SystemColors.ControlText;
            
            //Selected Theme Color
            if (_themeManager.CurrentTheme != null)
            {
                _foreColor = _themeManager.CurrentTheme.MenuForeColor;
            }

            Graphics g = e.Graphics; 

            using (SolidBrush _border = new SolidBrush(_foreColor))
            {
                // The same inset rule as for menus applies: a one-pixel line at the top, kept at
                // least 10 pixels from each side, or further where the item padding is larger.
                g.FillRectangle(
                        _border,
                        System.Math.Max(e.Item.Padding.Left, minMargin),
                        0,
                        e.Item.Bounds.Width - System.Math.Max(e.Item.Padding.Left, minMargin) - System.Math.Max(e.Item.Padding.Right, minMargin),
                      1);
            }
            base.OnRenderSeparator(e);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderMenuItemBackground(e);
            Graphics g = e.Graphics;

            Color _backTop = SystemColors.Control;
            Color _backBottom = SystemColors.Control;
            
            //Selected Theme Color
            if (_themeManager.CurrentTheme != null)
            {
                _backTop = _themeManager.CurrentTheme.MenuBackTopColor;
                _backBottom = _themeManager.CurrentTheme.MenuBackBottomColor;
            }

            // The highlight is drawn over the base background only while the item is selected or
            // pressed; without a theme both ends are Control, so it is a flat fill.
            if (e.Item.Selected || e.Item.Pressed)
            {
                using (LinearGradientBrush _bgBrush = new LinearGradientBrush(new Rectangle(0, 0, e.Item.Bounds.Width,
                  e.Item.Bounds.Height), _backTop,
                    _backBottom, linearBrushAngle))
                {
                    using (SolidBrush _borderBrush = new SolidBrush(Color.Pink))
                    {
                        // Highlight
                        g.FillRectangle(_bgBrush, 0, 0, e.Item.Bounds.Width, e.Item.Bounds.Height);
                    
                        _borderBrush.Dispose();
                    }
                }
            }
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderButtonBackground(e);
            Graphics g = e.Graphics;


            Color _backTop = SystemColors.Control;
            Color _backBottom = SystemColors.Control;
            //Selected Theme Color
            if (_themeManager.CurrentTheme != null)
            {
                _backTop = _themeManager.CurrentTheme.MenuBackTopColor;
                _backBottom = _themeManager.CurrentTheme.MenuBackBottomColor;
            }

            // A pressed button gets the theme gradient, while a hover without a press is filled
            // solid white regardless of theme, since both gradient ends are white.
            if (e.Item.Selected)
            {
                if (e.Item.Pressed)
                {                    
                    // Highlight
                    using (LinearGradientBrush _bgBrush = new LinearGradientBrush(new Rectangle(0, 0, e.Item.Bounds.Width,
                  e.Item.Bounds.Height), _backTop,
                    _backBottom, linearBrushAngle))
                    {
                        g.FillRectangle(_bgBrush, new Rectangle(0, 0, e.Item.Bounds.Width, e.Item.Bounds.Height));
                    }
                }
                else
                {
                    // Hover
              using (LinearGradientBrush _bgBrush = new LinearGradientBrush(new Rectangle(0, 0, e.Item.Bounds.Width,
                  e.Item.Bounds.Height), Color.White,
                    Color.White, linearBrushAngle))
              {
                        g.FillRectangle(_bgBrush, new Rectangle(0, 0, e.Item.Bounds.Width, e.Item.Bounds.Height));
              }

                }
            }
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            Color _backTop = SystemColors.Control;
            Color _backBottom = SystemColors.Control;
            //Selected Theme Color
            if (_themeManager.CurrentTheme != null)
            {
                _backTop = _themeManager.CurrentTheme.MenuBackTopColor;
                _backBottom = _themeManager.CurrentTheme.MenuBackBottomColor;
            }

            // Background
            Graphics g = e.Graphics;

            // The colors are passed in bottom-then-top order, so with angle 90 MenuBackBottomColor
            // sits at the top edge of the strip; the menu renderer passes them the other way
            // round.
            LinearGradientBrush _bgBrush = new LinearGradientBrush(e.AffectedBounds, _backBottom,
                            _backTop, linearBrushAngle);

            g.FillRectangle(_bgBrush, e.AffectedBounds);
            _bgBrush.Dispose();

            // The base call follows the fill, so anything the base class draws lands on top of the
            // gradient.
            base.OnRenderToolStripBackground(e);
        }
    }
}
