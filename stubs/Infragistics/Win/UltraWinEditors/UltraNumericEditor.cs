// Stand-in for the commercial WinForms control suite's numeric editor, on System.Windows.Forms.NumericUpDown,
// written from the callers in this repo.
using System;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>
    /// A numeric up-down box (ReadOnly, Enabled, Value come from NumericUpDown) that takes its colours from
    /// Appearance.
    /// </summary>
    public class UltraNumericEditor : NumericUpDown
    {
        private Infragistics.Win.Appearance _appearance;

        public UltraNumericEditor()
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
        }
    }
}
