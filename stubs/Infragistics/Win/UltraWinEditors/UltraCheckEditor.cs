// Stand-in for the commercial WinForms control suite's check box, on System.Windows.Forms.CheckBox, written
// from the callers in this repo.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>
    /// A check box that takes its colours from Appearance, and HotTrackingAppearance.BackColor while the mouse
    /// is over it.
    /// </summary>
    public class UltraCheckEditor : CheckBox
    {
        private Infragistics.Win.Appearance _appearance;
        private Infragistics.Win.Appearance _hotTrackingAppearance;
        private Color _ownBackColor = Color.Empty;
        private bool _mouseOver;

        public UltraCheckEditor()
        {
            _appearance = Infragistics.Win.Appearance.Attach(null, null, OnAppearanceChanged);
            _hotTrackingAppearance = Infragistics.Win.Appearance.Attach(null, null, OnAppearanceChanged);
        }

        /// <summary>
        /// The editor's look. (The WinForms Appearance, button or normal, is hidden by it.)
        /// </summary>
        public new Infragistics.Win.Appearance Appearance
        {
            get { return _appearance; }
            set { _appearance = Infragistics.Win.Appearance.Attach(_appearance, value, OnAppearanceChanged); ApplyAppearance(); }
        }

        [Browsable(false)]
        public Infragistics.Win.Appearance HotTrackingAppearance
        {
            get { return _hotTrackingAppearance; }
        }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set { _ownBackColor = value; ApplyAppearance(); }
        }

        protected override void OnMouseEnter(EventArgs eventargs)
        {
            _mouseOver = true;
            ApplyAppearance();
            base.OnMouseEnter(eventargs);
        }

        protected override void OnMouseLeave(EventArgs eventargs)
        {
            _mouseOver = false;
            ApplyAppearance();
            base.OnMouseLeave(eventargs);
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            ApplyAppearance();
        }

        private void ApplyAppearance()
        {
            Color back = (_mouseOver && !_hotTrackingAppearance.BackColor.IsEmpty) ? _hotTrackingAppearance.BackColor : _appearance.BackColor;
            base.BackColor = back.IsEmpty ? _ownBackColor : back;
            if (!_appearance.ForeColor.IsEmpty)
            {
                ForeColor = _appearance.ForeColor;
            }
        }
    }
}
