using System;
using System.Windows.Forms;
using System.Drawing;
using GarlaRo.Themes.Renderers;

namespace GarlaRo.Themes
{
    //*************************************
    //              CUSTOM DRAW LIST BOX
    //*************************************

    public class ListBoxRenderer
    {
        //Theme Manager
        protected ApplicationThemeManager _themeManager = ThemeManagerFactory.GetApplicationThemeManager();

        /// <summary>
        /// Owner-draw handler for a ListBox DrawItem event. The sender is cast to ListBox without a
        /// check, so it must be attached only to list boxes. Text is drawn with
        /// textBrush, which stays black unless a branch below replaces it.
        /// </summary>
        public virtual void ListBox_Custom_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // Windows Forms can raise DrawItem with Index -1, for example on an empty list.
            // Indexing Items with -1 would throw.
            if (e.Index < 0)
            {
                return;
            }
            System.Windows.Forms.ListBox lb = (System.Windows.Forms.ListBox)sender;
            string format = lb.FormatString;

            //SYSTEM 
            Color defaultBackColor = Color.White;
            Color highlightColor = Color.Blue;
            Color forecolor = Color.White;

            Brush textBrush = Brushes.Black;

            // A Tag of exactly "NoSelection" paints selected rows with the list background instead
            // of the highlight. Tag must be null or a string, because any other object makes this
            // cast throw.
            bool _hasSelection = !((string)lb.Tag == "NoSelection");

            // With no theme, the fallback colours are a white background, a blue highlight and
            // white highlight text.
            if (_themeManager.CurrentTheme != null)
            {
                highlightColor = _themeManager.CurrentTheme.ListHighlightBackColor;
                forecolor = _themeManager.CurrentTheme.ListHighlightForeColor;
                defaultBackColor = _themeManager.CurrentTheme.ListBoxBackColor;
            }

            string value = "";
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                //Render Custom Render Items
                if (HM_Util.IsSubclassOfRawGeneric(typeof(Renderers.ProgressListBoxRenderItem), lb.Items[e.Index].GetType()))
                {
                    Renderers.ProgressListBoxRenderItem rItem = (Renderers.ProgressListBoxRenderItem)lb.Items[e.Index];
                    rItem.textColor = forecolor;
                    if (_hasSelection)
                    {
                        rItem.highlightColor = highlightColor; // default highlight
                    }
                    else
                    {
                        rItem.highlightColor = defaultBackColor;
                    }
                    rItem.SelectedHighlightColor = highlightColor;
                    rItem.SelectedTextColor = forecolor;
                    e.DrawBackground();
                    // The brush is passed by ref so Render can supply the brush used for the text
                    // drawn below.
                    rItem.Render(e.Graphics, e.Bounds, ref textBrush);
                }
                else
                {
                    if (_hasSelection)
                    {
                        e.DrawBackground();
                        using (SolidBrush brush = new SolidBrush(highlightColor))
                        {
                            e.Graphics.FillRectangle(brush, e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                        }
                        textBrush = new SolidBrush(forecolor);
                    }
                    else
                    {
                        using (SolidBrush brush = new SolidBrush(defaultBackColor))
                        {
                            e.Graphics.FillRectangle(brush, e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                        }
                        // The row is drawn as unselected, so its text keeps the plain black brush.
                        textBrush = Brushes.Black;
                    }
                }
            }
            else
            {
                if (HM_Util.IsSubclassOfRawGeneric(typeof(ListBoxRenderItem), lb.Items[e.Index].GetType()))
                {
                    ListBoxRenderItem rItem = (ListBoxRenderItem)lb.Items[e.Index];

                    //Custom Highlight on ProgressListBoxRenderItem
                    if (HM_Util.IsSubclassOfRawGeneric(typeof(Renderers.ProgressListBoxRenderItem), lb.Items[e.Index].GetType()))
                    {
                        Renderers.ProgressListBoxRenderItem proRItem = (Renderers.ProgressListBoxRenderItem)rItem;
                        proRItem.textColor = forecolor;
                        // Unselected progress items always get the list background as their base
                        // colour, whatever the NoSelection setting is.
                        proRItem.highlightColor = defaultBackColor;//set deafult
                        proRItem.SelectedHighlightColor = highlightColor;
                        proRItem.SelectedTextColor = forecolor;
                    }
                    else
                    {
                        // Other render items keep their own highlightColor unless selection
                        // display is turned off.
                        if (!_hasSelection)
                        {
                            rItem.highlightColor = defaultBackColor;
                        }
                    }

                    e.DrawBackground();
                    rItem.Render(e.Graphics, e.Bounds, ref textBrush);
                }
                else
                {
                    // Unselected plain items keep the default black text brush.
                    e.DrawBackground();
                }
            }

            // Draw each Item text with current setting
            value = lb.Items[e.Index].ToString();

            // custom DateTime Format Control
            if (format.Length > 0)
            {
                // FormatString applies only to DateTime items, matched by exact type. Every other
                // item is shown with ToString().
                if (lb.Items[e.Index].GetType() == typeof(DateTime))
                {
                    value = ((DateTime)lb.Items[e.Index]).ToString(format);
                }
            }

            // The text is drawn over whatever the branch above painted, including the output of
            // render items.
            e.Graphics.DrawString(value,                            // Item text to show
                                    e.Font,                         // Font bind to the Item
                                    textBrush,                      // Font color
                                    e.Bounds,                       // Boarder
                                    StringFormat.GenericDefault);   // Display format
            // A brush made for this row, here or by a render item, is released once the text is drawn.
            if (textBrush != Brushes.Black)
            {
                textBrush.Dispose();
            }
            e.DrawFocusRectangle();
        }
    }
}
