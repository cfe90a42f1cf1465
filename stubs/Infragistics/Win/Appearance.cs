// Stand-in for the commercial WinForms control suite: the appearance object its controls share, written from
// the callers in this repo. Controls listen to Changed and repaint.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    /// <summary>
    /// A set of look settings for a control or part of one. An empty colour or null image means "not set":
    /// the control then keeps its own value.
    /// </summary>
    public class Appearance
    {
        #region Private Data

        private object _image;
        private Color _backColor = Color.Empty;
        private Color _backColor2 = Color.Empty;
        private Color _foreColor = Color.Empty;
        private Color _borderColor = Color.Empty;
        private GradientStyle _backGradientStyle = GradientStyle.None;
        private HAlign _textHAlign = HAlign.Default;
        private VAlign _textVAlign = VAlign.Default;
        private Cursor _cursor;
        private readonly FontData _fontData;

        #endregion

        #region Constructor

        public Appearance()
        {
            _fontData = new FontData(this);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised after any setting changes, so the owning control can apply it.
        /// </summary>
        internal event EventHandler Changed;

        internal void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The image to draw. Typed object because designers assign resource objects to it directly; anything
        /// that is not an Image draws nothing.
        /// </summary>
        public object Image
        {
            get { return _image; }
            set { _image = value; OnChanged(); }
        }

        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; OnChanged(); }
        }

        /// <summary>
        /// The second colour of a gradient background (see BackGradientStyle).
        /// </summary>
        public Color BackColor2
        {
            get { return _backColor2; }
            set { _backColor2 = value; OnChanged(); }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; OnChanged(); }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; OnChanged(); }
        }

        public GradientStyle BackGradientStyle
        {
            get { return _backGradientStyle; }
            set { _backGradientStyle = value; OnChanged(); }
        }

        public HAlign TextHAlign
        {
            get { return _textHAlign; }
            set { _textHAlign = value; OnChanged(); }
        }

        public VAlign TextVAlign
        {
            get { return _textVAlign; }
            set { _textVAlign = value; OnChanged(); }
        }

        public Cursor Cursor
        {
            get { return _cursor; }
            set { _cursor = value; OnChanged(); }
        }

        public FontData FontData
        {
            get { return _fontData; }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Moves a control's Changed handler from the old appearance to the new one and returns the new one
        /// (a fresh appearance when null is given, so the getter never returns null).
        /// </summary>
        internal static Appearance Attach(Appearance oldValue, Appearance newValue, EventHandler handler)
        {
            if (oldValue != null)
            {
                oldValue.Changed -= handler;
            }
            if (newValue == null)
            {
                newValue = new Appearance();
            }
            newValue.Changed += handler;
            return newValue;
        }

        /// <summary>
        /// Fills a rectangle with BackColor, or with the BackColor to BackColor2 gradient when one is set.
        /// Does nothing while BackColor is not set.
        /// </summary>
        internal void FillBackground(Graphics g, Rectangle rect)
        {
            if (_backColor.IsEmpty || rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            if (_backGradientStyle == GradientStyle.Horizontal && !_backColor2.IsEmpty)
            {
                using (Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, _backColor, _backColor2, System.Drawing.Drawing2D.LinearGradientMode.Horizontal))
                {
                    g.FillRectangle(brush, rect);
                }
            }
            else
            {
                using (Brush brush = new SolidBrush(_backColor))
                {
                    g.FillRectangle(brush, rect);
                }
            }
        }

        /// <summary>
        /// The text alignment these settings ask for, or the given one where they leave it unset.
        /// </summary>
        internal ContentAlignment GetTextAlign(ContentAlignment current)
        {
            int column = _textHAlign == HAlign.Left ? 0 : _textHAlign == HAlign.Center ? 1 : _textHAlign == HAlign.Right ? 2 : -1;
            int row = _textVAlign == VAlign.Top ? 0 : _textVAlign == VAlign.Middle ? 1 : _textVAlign == VAlign.Bottom ? 2 : -1;
            if (column < 0 && row < 0)
            {
                return current;
            }
            int value = (int)current;
            int currentRow = value >= 0x100 ? 2 : value >= 0x10 ? 1 : 0;
            int currentColumn = (value >> (4 * currentRow)) == 4 ? 2 : (value >> (4 * currentRow)) == 2 ? 1 : 0;
            if (column < 0) column = currentColumn;
            if (row < 0) row = currentRow;
            return (ContentAlignment)((1 << column) << (4 * row));
        }

        #endregion
    }

    /// <summary>
    /// Font settings of an appearance.
    /// </summary>
    public class FontData
    {
        private readonly Appearance _owner;
        private DefaultableBoolean _underline = DefaultableBoolean.Default;

        internal FontData(Appearance owner)
        {
            _owner = owner;
        }

        public DefaultableBoolean Underline
        {
            get { return _underline; }
            set { _underline = value; _owner.OnChanged(); }
        }
    }
}
