/*
 * Lets a wizard page pick a pig from a drop-down, shows that pig's notes read-only below it, and
 * raises PigChanged when the selection moves. No separate list is kept: the combo's items are the
 * only store, so Pigs builds a fresh list from them on each read. Every getter and setter checks
 * InvokeRequired and re-runs itself through Invoke on the UI thread, with return values coming
 * back as object and cast.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using ArmadilloWizardLib.Data;

using GarlaRo.Themes.Renderers;
using WelreRex.Logging;

namespace ArmadilloWizardLib.Wizard_Pages
{
    public class Panel_ChoosePig : UserControl
    {
        public List<LiveMap_Pig> Pigs
        {
            get { return _GetPigs(); }
            set { _SetPigs(value); }
        }
        public delegate void ListPigsHandler(List<LiveMap_Pig> list);
        protected void _SetPigs(List<LiveMap_Pig> list)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ListPigsHandler(_SetPigs), new object[] { list });
                return;
            }
            // Remember the old selected.
            LiveMap_Pig old = SelectedPig;
            // Reset the combo box.
            comboBox_Pig.Items.Clear();
            foreach (LiveMap_Pig pig in list)
                comboBox_Pig.Items.Add(pig);

            // Set the selection, if needed.
            if (old != null)
                _SetSelectedPig(old);
        }
        /// <summary>
        /// Invoke needs a delegate, and the list it returns comes back as object, so the getter
        /// casts it.
        /// </summary>
        public delegate List<LiveMap_Pig> ListPigsHandler_Get();
        protected List<LiveMap_Pig> _GetPigs()
        {
            if (this.InvokeRequired)
                return (List<LiveMap_Pig>)this.Invoke(new ListPigsHandler_Get(_GetPigs));

            // A new list on each call, so changing it does not change the combo's items.
            List<LiveMap_Pig> retList = new List<LiveMap_Pig>();
            foreach (LiveMap_Pig pig in comboBox_Pig.Items)
                retList.Add(pig);
            return retList;
        }

        public LiveMap_Pig SelectedPig
        {
            get { return _GetSelectedPig(); }
            set { _SetSelectedPig(value); }
        }
        // If in the list, move the selection
        // to the one given.
        public delegate void LiveMapPigHandler(LiveMap_Pig Pig);
        protected void _SetSelectedPig(LiveMap_Pig Pig)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new LiveMapPigHandler(_SetSelectedPig), new object[] { Pig });
                return;
            }

            // Set the selected index, if it was given.
            if (Pig != null)
                comboBox_Pig.SelectedItem = Pig;
            // If no item ends up selected, the first is chosen when any exist; e.g. after a refill
            // where the old pig is missing, items [P1, P2] end on P1, and with no items the index
            // stays -1.
            if (comboBox_Pig.SelectedIndex < 0)
                comboBox_Pig.SelectedIndex = comboBox_Pig.Items.Count > 0 ? 0 : -1;
        }
        public delegate LiveMap_Pig LiveMapPigHandler_Get();
        protected LiveMap_Pig _GetSelectedPig()
        {
            if (this.InvokeRequired)
                return (LiveMap_Pig)this.Invoke(new LiveMapPigHandler_Get(_GetSelectedPig));
            if (comboBox_Pig.SelectedIndex < 0)
                return null;
            return (LiveMap_Pig)comboBox_Pig.SelectedItem;
        }

        public event LiveMapPigHandler PigChanged;
        public Panel_ChoosePig()
        {
            InitializeComponent();

            // Style the combobox.
            MyComboBoxRenderer m = new MyComboBoxRenderer();
            comboBox_Pig.DrawItem += new DrawItemEventHandler(m.DrawItem);
        }

        /// <summary>
        /// Reads through SelectedPig, which gives null when nothing is selected; then Notes throws
        /// and the exception is logged, so the notes box keeps its text and PigChanged is not
        /// raised.
        /// </summary>
        private void comboBox_Pig_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Update summary items based on the index selected.
                LiveMap_Pig pig = SelectedPig;
                textBox_Notes.Text = pig.Notes;

                // Fire the changed pig event.
                if (PigChanged != null)
                    PigChanged(pig);

            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.Log("Failed to handle Pig ComboBox change: ",
                    ex);
            }
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.textBox_Notes = new TextBox();
            this.label_Token = new Label();
            this.comboBox_Pig = new ComboBox();
            this.label1 = new Label();
            this.SuspendLayout();
            //
            // textBox_Notes
            //
            this.textBox_Notes.Location = new Point(61, 60);
            this.textBox_Notes.Name = "textBox_Notes";
            this.textBox_Notes.ReadOnly = true;
            this.textBox_Notes.Size = new Size(281, 20);
            this.textBox_Notes.TabIndex = 9;
            //
            // label_Token
            //
            this.label_Token.AutoSize = true;
            this.label_Token.Location = new Point(17, 63);
            this.label_Token.Name = "label_Token";
            this.label_Token.Size = new Size(38, 13);
            this.label_Token.TabIndex = 13;
            this.label_Token.Text = "Notes:";
            //
            // comboBox_Pig
            //
            this.comboBox_Pig.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBox_Pig.BackColor = SystemColors.Control;
            this.comboBox_Pig.DrawMode = DrawMode.OwnerDrawFixed;
            this.comboBox_Pig.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_Pig.FlatStyle = FlatStyle.Flat;
            this.comboBox_Pig.FormattingEnabled = true;
            this.comboBox_Pig.Location = new Point(16, 30);
            this.comboBox_Pig.Name = "comboBox_Pig";
            this.comboBox_Pig.Size = new Size(326, 21);
            this.comboBox_Pig.TabIndex = 8;
            this.comboBox_Pig.SelectedIndexChanged += new System.EventHandler(this.comboBox_Pig_SelectedIndexChanged);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(17, 14);
            this.label1.Name = "label1";
            this.label1.Size = new Size(116, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Please choose the Pig:";
            //
            // Panel_ChoosePig
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.textBox_Notes);
            this.Controls.Add(this.label_Token);
            this.Controls.Add(this.comboBox_Pig);
            this.Controls.Add(this.label1);
            this.Name = "Panel_ChoosePig";
            this.Size = new Size(358, 103);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private TextBox textBox_Notes;
        private Label label_Token;
        private ComboBox comboBox_Pig;
        private Label label1;
    }
}
