/*
 * Shows a description label above a vertical stack of radio buttons, one for each string in
 * Choices, and reports the picked string through OnSelection. Assigning Choices hides the old
 * buttons, builds new ones and preselects the first entry. Setting SelectedChoice and the user
 * checking a button both go through _SelectChoice, which checks the matching button. OnSelection
 * is raised from the nested _SelectChoice call that the CheckedChanged handler starts, once the
 * matching button is already checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelreRex.Logging;

namespace ArmadilloWizardLib.Wizard_Pages
{
    public class Panel_Choice : UserControl
    {
        public delegate void ChoiceSelected(string s);
        /// <summary>
        /// Raised with the selected text; nothing is raised when no button's text matches
        /// SelectedChoice.
        /// </summary>
        public event ChoiceSelected OnSelection;



        protected List<string> _Choices = new List<string>();
        protected List<RadioButton> _RadioButtons = new List<RadioButton>();
        /// <summary>
        /// Can hold a string that no button carries, and then no button is checked.
        /// </summary>
        protected string _SelectedChoice = "";

        public Panel_Choice()
        {
            InitializeComponent();
        }

        public string Instructions
        {
            get
            {
                return Label_Description.Text;
            }
            set
            {
                Label_Description.Text = value;
            }
        }

        public List<string> Choices
        {
            get
            {
                return _Choices;
            }
            // The list must not be null, since Count is read at once. An empty list keeps the
            // previous _SelectedChoice and builds no buttons. Example: {"A","B"} selects "A",
            // builds two buttons and checks the first.
            set
            {
                _Choices = value;
                if (_Choices.Count > 0)
                {
                    _SelectedChoice = _Choices[0];
                }
                _ClearRadioButtons();
                _SetupRadioButtons();
            }
        }

       

        public string SelectedChoice
        {
            get
            {
                return _SelectedChoice;
            }
            // The value is stored before the buttons are touched, so the nested handler call sees
            // the same text and its re-entry raises OnSelection.
            set
            {
                _SelectedChoice = value;
                _SelectChoice();
            }
        }

        /// <summary>
        /// Old buttons are hidden, not removed from the control, then dropped from the list so
        /// _SelectChoice walks only the current set.
        /// </summary>
        protected void _ClearRadioButtons()
        {
            foreach (RadioButton btn in _RadioButtons)
            {
                btn.Visible = false;
            }
            _RadioButtons.Clear();
        }

        protected void _SetupRadioButtons()
        {
            if (_Choices.Count == 0) return;
            if (_Choices.Count > 0 )
            {
                RadioButton lastBtn = null;
                for (int i = 0; i < _Choices.Count; i++)
                {
                    string choice = _Choices[i];
                    RadioButton btn = new RadioButton();
                    btn.Parent = this;
                    // Every button shares this handler, which maps a check back to SelectedChoice
                    // by the button's Text.
                    btn.CheckedChanged += new System.EventHandler(btn_CheckedChanged);
                    // The first button sits at (40,40), just under the label, whose bottom edge is
                    // 9+29=38. Each later button goes straight below the previous one, so the
                    // second's Top is 40 plus the first's Height.
                    if (lastBtn == null)
                    {
                        btn.Top = 40;
                        btn.Left = 40;
                    }
                    else
                    {
                        btn.Top = lastBtn.Top + lastBtn.Height;
                        btn.Left = lastBtn.Left;
                    }
                    btn.Text = choice;
                    _RadioButtons.Add(btn);
                    lastBtn = btn;
                }
            }
            _SelectChoice();
        }

        /// <summary>
        /// Unchecking also lands here and is ignored. Any exception, including one thrown by an
        /// OnSelection subscriber, is logged and kept from reaching the radio button's event
        /// caller.
        /// </summary>
        void btn_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                RadioButton btn = (RadioButton)sender;
                if (btn.Checked)
                {
                    this.SelectedChoice = btn.Text;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.Log("Failed on Choice Select: " + ex.Message, ApplicationLogger.Severity.Error);
            }
        }
        /// <summary>
        /// Stops at the first button whose text matches, so with duplicate texts only the first is
        /// checked. Buttons before it are unchecked and later ones are left as they are by this
        /// loop. If nothing matches, every button is unchecked and no event is raised.
        /// </summary>
        protected void _SelectChoice()
        {
            foreach (RadioButton btn in _RadioButtons)
            {
                // Checking a button that was unchecked runs btn_CheckedChanged, which comes back
                // here and raises OnSelection, so only an already checked button raises it here.
                bool wasChecked = btn.Checked;
                btn.Checked = (btn.Text == _SelectedChoice);
                if (btn.Checked)
                {
                    if (wasChecked && this.OnSelection != null)
                    {
                        this.OnSelection(_SelectedChoice);
                    }
                    return;
                }
            }

        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label Label_Description;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// "Please Choose:" stays as the label text until Instructions is set.
        /// </summary>
        private void InitializeComponent()
        {
            this.Label_Description = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Label_Description
            // 
            this.Label_Description.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Label_Description.Location = new System.Drawing.Point(8, 9);
            this.Label_Description.Name = "Label_Description";
            this.Label_Description.Size = new System.Drawing.Size(237, 29);
            this.Label_Description.TabIndex = 1;
            this.Label_Description.Text = "Please Choose:";
            // 
            // Panel_Choice
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Label_Description);
            this.Name = "Panel_Choice";
            this.Size = new System.Drawing.Size(256, 126);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
