/*
 * A drop-down list that shows every named Color property of System.Drawing.Color, each painted
 * with a color swatch. The Color property converts between the selected item's name and a Color
 * value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;




namespace GarlaRo.Themes
{
    public class ColorComboBox : ComboBox
    {
        #region forwards
        /// <summary>
        /// Color holds the selected color value.
        /// </summary>
        public Color Color
        {
            get
            {
                // An empty Text means nothing is selected, so Black is returned. Otherwise the
                // name is turned back into a Color with Color.FromName.
                if (Text.Length > 0)
                {
                    return Color.FromName(Text);
                }
                else
                {
                    return Color.Black;
                }
            }
            set
            {
                // For a named color such as Color.Red, Name is "Red", which matches one of the
                // list items.
                Text = value.Name;
            }
        }
        #endregion

        #region construction
        /// <summary>
        /// Constructor. Add all the known colors to the ColorComboBox
        /// </summary>
        public ColorComboBox()
            : base()
        {
            Text = "";
            SelectedIndex = -1;

            // DropDownList limits the choice to the listed names. OwnerDrawFixed sends all item
            // painting to OnDrawItem.
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            this.DrawMode = DrawMode.OwnerDrawFixed;

            Items.Clear();
            Color c = Color.Black;
            // Color exposes its named colors, such as Red and Transparent, as public static
            // properties of type Color, and GetProperties returns these. The Contains check keeps
            // each name from being added twice.
            foreach (PropertyInfo pi in c.GetType().GetProperties())
            {
                if (pi.PropertyType == typeof(System.Drawing.Color) && !Items.Contains(pi.Name))
                {
                    Items.Add(pi.Name);
                }
            }
        }
        #endregion

        #region overrides
        /// <summary>
        /// Draw the combo box with the desired color
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // An index of -1 is passed when there is no item to paint, for example when nothing is
            // selected.
            if (e.Index == -1)
            {
                return;
            }
            string s = (string)Items[e.Index];

            SolidBrush colorBrush = new SolidBrush(Color.FromName(s));
            // The swatch is drawn at fixed x offsets, outlined from 3 to 23 and filled from 4, and
            // the name starts at x 25 to the right of it.
            e.Graphics.DrawRectangle(Pens.Black, 3, (e.Bounds.Top + 1), 20, 11);
            e.Graphics.FillRectangle(colorBrush, 4, (e.Bounds.Top + 2), 19, 10);
            e.Graphics.DrawString(s, this.Font, Brushes.Black, 25, e.Bounds.Top); 
            colorBrush.Dispose();
        }
        #endregion

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ColorComboBox
            // 
            this.Name = "ColorComboBox";
            this.Size = new System.Drawing.Size(255, 30);
            this.ResumeLayout(false);

        }
    }
}
