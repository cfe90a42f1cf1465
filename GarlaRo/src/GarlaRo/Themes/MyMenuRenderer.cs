/*
 * Paints menus and tool strips in the current application theme by overriding the
 * ToolStripRenderer drawing hooks. Each hook reads CurrentTheme from the shared theme manager at
 * paint time, so a theme change shows on the next repaint. When no theme is set, each hook falls
 * back to fixed colors: black text and a black-to-white gradient. Backgrounds are vertical
 * gradients from MenuBackTopColor to MenuBackBottomColor. Arrows, separators, check marks and
 * enabled text take MenuForeColor, while disabled item text is red in both the themed and unthemed
 * cases.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GarlaRo.Themes
{
    public class MyMenuRenderer : System.Windows.Forms.ToolStripRenderer
    {
        // for gradient
        private int linearBrushAngle = 90;

        //Theme Manager
        private ApplicationThemeManager _themeManager = ThemeManagerFactory.GetApplicationThemeManager();

        public MyMenuRenderer()
        {
            
        }

        /// <summary>
        /// Only the arrow color is replaced here, and the base class still draws the arrow, so
        /// without a theme the arrow keeps the color already in the event arguments.
        /// </summary>
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            //Fortmat Color
            if (_themeManager.CurrentTheme != null)
            {
                e.ArrowColor = _themeManager.CurrentTheme.MenuForeColor;
            }
            base.OnRenderArrow(e);
        }

        /// <summary>
        /// The base method is never called, so the default check drawing is replaced entirely: a
        /// copy of the check image is recolored pixel by pixel and drawn at its own size at the
        /// top-left corner of the image rectangle, without scaling.
        /// </summary>
        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            //BITMAP HAS TO BE MODIFIED IN ORDER TO GET CORRECT COLORS
            Bitmap modifiedImage = new Bitmap(e.Image);

            for (int i = 0; i < modifiedImage.Height; i++)
            {
                for(int j = 0; j < modifiedImage.Width; j++)
                {
                    // Only pixels exactly equal to this opaque ARGB value are swapped; a pixel
                    // that differs in any channel keeps its color.
                    if (modifiedImage.GetPixel(j, i) == Color.FromArgb(255, 4, 2, 4))
                    {
                        if (_themeManager.CurrentTheme != null)
                        {
                            modifiedImage.SetPixel(j, i, _themeManager.CurrentTheme.MenuForeColor);
                        }
                        else
                        {
                            modifiedImage.SetPixel(j, i, Color.Black);
                        }

                    }
                }
            } 

            e.Graphics.DrawImage(modifiedImage, e.ImageRectangle.Left, e.ImageRectangle.Top);
            // A new copy is made on every paint and released right after drawing, so e.Image
            // itself is not altered.
            modifiedImage.Dispose();
        }

        /// <summary>
        /// The color must be set before the base call, because the base class draws the text with
        /// e.TextColor.
        /// </summary>
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            if (_themeManager.CurrentTheme != null)
            {
                if (e.Item.Enabled)
                {
                    e.TextColor = _themeManager.CurrentTheme.MenuForeColor;
                }
                else
                {
                    //above all else if the menu item is disabled we will render it as red.
                    e.TextColor = Color.Red;
                }
            }
            else
            {
                if (e.Item.Enabled)
                {
                    e.TextColor = Color.Black;
                }
                else
                {
                    //above all else if the menu item is disabled we will render it as red.
                    e.TextColor = Color.Red;
                }
            }
            base.OnRenderItemText(e);
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            //for min margin setting
            int minMargin = 10;

            Graphics g = e.Graphics;
            Color _foreColor = Color.Black;
            if (_themeManager.CurrentTheme != null)
            {
                _foreColor = _themeManager.CurrentTheme.MenuForeColor;
            }

            using (SolidBrush _border = new SolidBrush(_foreColor))
            {
                // The line is one pixel high at the top of the item, inset by the larger of each
                // padding side and 10; for example a width of 100 with padding left 2 and right 15
                // gives x = 10 and width 100 - 10 - 15 = 75.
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
            // The base background is drawn first, and the gradient below is painted over it only
            // while the item is hovered or open.
            base.OnRenderMenuItemBackground(e);
            Graphics g = e.Graphics;

            if (e.Item.Selected || e.Item.Pressed)
            {
                Color _backTop = Color.Black;
                Color _backBottom = Color.White;
                if (_themeManager.CurrentTheme != null)
                {
                    _backTop = _themeManager.CurrentTheme.MenuBackTopColor;
                    _backBottom = _themeManager.CurrentTheme.MenuBackBottomColor;
                }

                // The rectangle is in item-local coordinates starting at 0,0, so the gradient
                // spans exactly the item's own width and height.
                using (LinearGradientBrush _bgBrush = new LinearGradientBrush(new Rectangle(0, 0, e.Item.Bounds.Width,
                  e.Item.Bounds.Height), _backTop,
                    _backBottom, linearBrushAngle))
                {
                    using (SolidBrush _borderBrush = new SolidBrush(Color.Pink)){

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

            // Only a pressed button gets the theme gradient; a hover without a press fills solid
            // white, because both gradient ends are white, whatever the theme.
            if (e.Item.Selected)
            {
                if (e.Item.Pressed)
                {
                    Color _backTop = Color.Black;
                    Color _backBottom = Color.White;
                    if (_themeManager.CurrentTheme != null)
                    {
                        _backTop = _themeManager.CurrentTheme.MenuBackTopColor;
                        _backBottom = _themeManager.CurrentTheme.MenuBackBottomColor;
                    }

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
            Color _backTop = Color.Black;
            Color _backBottom = Color.White;
            if (_themeManager.CurrentTheme != null)
            {
                _backTop = _themeManager.CurrentTheme.MenuBackTopColor;
                _backBottom = _themeManager.CurrentTheme.MenuBackBottomColor;
            }

            // Background
            Graphics g = e.Graphics;
            // With angle 90 the gradient runs downward, so MenuBackTopColor lies along the top
            // edge of the affected area and MenuBackBottomColor along the bottom.
            LinearGradientBrush _bgBrush = new LinearGradientBrush(e.AffectedBounds, _backTop,
                _backBottom, linearBrushAngle);
            g.FillRectangle(_bgBrush, e.AffectedBounds);
            _bgBrush.Dispose();

            // The base call comes after the fill, so anything the base class draws appears on top
            // of the gradient.
            base.OnRenderToolStripBackground(e);
        }
    }
}
