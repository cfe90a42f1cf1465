// Stand-in for the commercial WinForms control suite's label, on System.Windows.Forms.Label, written from the
// callers in this repo.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>
    /// A label that takes its colours and text alignment (TextHAlign, TextVAlign) from Appearance.
    /// </summary>
    public class UltraLabel : Label
    {
        private Infragistics.Win.Appearance _appearance;

        public UltraLabel()
        {
            _appearance = Infragistics.Win.Appearance.Attach(null, null, OnAppearanceChanged);
        }

        public Infragistics.Win.Appearance Appearance
        {
            get { return _appearance; }
            set { _appearance = Infragistics.Win.Appearance.Attach(_appearance, value, OnAppearanceChanged); OnAppearanceChanged(this, EventArgs.Empty); }
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            if (!_appearance.BackColor.IsEmpty) BackColor = _appearance.BackColor;
            if (!_appearance.ForeColor.IsEmpty) ForeColor = _appearance.ForeColor;
            TextAlign = _appearance.GetTextAlign(TextAlign);
            Image = _appearance.Image as Image;
        }
    }
}
