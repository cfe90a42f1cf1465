// Stand-in for the commercial WinForms control suite's push button, on System.Windows.Forms.Button (so it is
// an IButtonControl with DialogResult and Click), written from the callers in this repo.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>
    /// A push button that draws its Appearance: colours, and Appearance.Image to the left of the text.
    /// With HotTracking on it takes HotTrackAppearance.BackColor while the mouse is over it, and
    /// PressedAppearance.BackColor while it is held down.
    /// </summary>
    public class UltraButton : Button
    {
        #region Private Data

        private Infragistics.Win.Appearance _appearance;
        private Infragistics.Win.Appearance _hotTrackAppearance;
        private Infragistics.Win.Appearance _pressedAppearance;
        private Color _ownBackColor = Color.Empty;
        private bool _hotTracking;
        private bool _mouseOver;
        private bool _mouseDown;

        #endregion

        #region Constructor

        public UltraButton()
        {
            ImageAlign = ContentAlignment.MiddleLeft;
            TextImageRelation = TextImageRelation.ImageBeforeText;
            _appearance = Infragistics.Win.Appearance.Attach(null, null, OnAppearanceChanged);
            _hotTrackAppearance = Infragistics.Win.Appearance.Attach(null, null, OnAppearanceChanged);
            _pressedAppearance = Infragistics.Win.Appearance.Attach(null, null, OnAppearanceChanged);
        }

        #endregion

        #region Properties

        public Infragistics.Win.Appearance Appearance
        {
            get { return _appearance; }
            set { _appearance = Infragistics.Win.Appearance.Attach(_appearance, value, OnAppearanceChanged); ApplyAppearance(); }
        }

        [Browsable(false)]
        public Infragistics.Win.Appearance HotTrackAppearance
        {
            get { return _hotTrackAppearance; }
        }

        [Browsable(false)]
        public Infragistics.Win.Appearance PressedAppearance
        {
            get { return _pressedAppearance; }
        }

        public bool HotTracking
        {
            get { return _hotTracking; }
            set { _hotTracking = value; ApplyAppearance(); }
        }

        /// <summary>
        /// Whether the button is drawn in the operating system's visual style. Visual styles take no colours,
        /// so the callers switch it off.
        /// </summary>
        public bool SupportThemes
        {
            get { return UseVisualStyleBackColor; }
            set { UseVisualStyleBackColor = value; }
        }

        /// <summary>
        /// The button's own background; Appearance colours, where set, are drawn over it.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { _ownBackColor = value; ApplyAppearance(); }
        }

        #endregion

        #region Overrides

        protected override void OnMouseEnter(EventArgs e)
        {
            _mouseOver = true;
            ApplyAppearance();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            _mouseOver = false;
            ApplyAppearance();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            _mouseDown = (mevent.Button == MouseButtons.Left);
            ApplyAppearance();
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            _mouseDown = false;
            ApplyAppearance();
            base.OnMouseUp(mevent);
        }

        #endregion

        #region Helpers

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            ApplyAppearance();
        }

        private void ApplyAppearance()
        {
            Color back = _appearance.BackColor;
            if (_mouseDown && !_pressedAppearance.BackColor.IsEmpty)
            {
                back = _pressedAppearance.BackColor;
            }
            else if (_mouseOver && _hotTracking && !_hotTrackAppearance.BackColor.IsEmpty)
            {
                back = _hotTrackAppearance.BackColor;
            }
            base.BackColor = back.IsEmpty ? _ownBackColor : back;
            if (!_appearance.ForeColor.IsEmpty)
            {
                ForeColor = _appearance.ForeColor;
            }
            Image = _appearance.Image as Image;
        }

        #endregion
    }
}
