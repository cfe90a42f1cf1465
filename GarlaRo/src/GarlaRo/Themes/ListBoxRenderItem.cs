using System.Drawing;

namespace GarlaRo.Themes
{
    /// <summary>
    /// Base class of items to be rendered in the listbox.
    /// This allows more customizable control over the items rendering
    /// </summary>
    public class ListBoxRenderItem
    {
        /// <summary>
        /// Properties set at construction
        /// </summary>
        public Color textColor = Color.Black;
        /// <summary>
        /// Transparent means the background is left as it is. For the text colour, Transparent
        /// keeps the caller's brush.
        /// </summary>
        public Color highlightColor = Color.Transparent;

        public ListBoxRenderItem()
        {
        }
        /// <summary>
        /// Set the text color
        /// </summary>
        public ListBoxRenderItem(Color txt)
        {
            textColor = txt;
        }
        /// <summary>
        /// Set the text color and the selected item color
        /// </summary>
        public ListBoxRenderItem(Color txt, Color highlight)
        {
            textColor = txt;
            highlightColor = highlight;
        }

        /// <summary>
        /// Handle the Draw Event
        /// </summary>
        public virtual void Render(Graphics g, Rectangle bounds, ref Brush textBrush)
        {
            // Background
            if (highlightColor != Color.Transparent)
            {
                using (SolidBrush backBrush = new SolidBrush(highlightColor))
                {
                    g.FillRectangle(backBrush, bounds);
                }
            }

            // Text Color
            if (textColor != Color.Transparent)
            {
                textBrush = new SolidBrush(textColor);
            }
        }
    }


    /// <summary>
    /// Render a ColoredString
    /// Instead of the ToString, it uses the Text value
    /// </summary>
    public class ColoredString : ListBoxRenderItem
    {
        public string Text = "";
        public ColoredString()
            : base()
        {
            Text = "";
        }
        public ColoredString(string s) : base()
        {
            Text = s;
        }
        public ColoredString(string s, Color txt)
            : base(txt)
        {
            Text = s;
        }
        public ColoredString(string s, Color txt, Color highlight)
            : base(txt, highlight)
        {
            Text = s;
        }
        /// <summary>
        /// The list box shows ToString, so Text is the displayed value.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
}
