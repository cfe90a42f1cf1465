/*
 * Lets the user pick a LiveMap_Run from an owner-drawn drop-down list, shows its token, creator
 * and time offset in read-only boxes, and raises RunChanged with the chosen run. Each public
 * property goes through a protected helper that checks InvokeRequired and, if needed, calls itself
 * again on the UI thread through Invoke, so the list and the selection can be read or set from any
 * thread. Setting Runs refills the box and then tries to reselect the run that was chosen before.
 * A change of selection runs comboBox_Run_SelectedIndexChanged, which updates the text boxes and
 * then notifies listeners.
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
    /// <summary>
    /// Wizard page for picking a run. It shows the run's token, creator and time offset, and raises
    /// RunChanged.
    /// </summary>
    public class Panel_ChooseLiveMapRun : UserControl
    {
        public List<LiveMap_Run> Runs
        {
            // Each get builds a new list from the combo items. Changing the returned list does not
            // change the box.
            get { return _GetRuns(); }
            set { _SetRuns(value); }
        }
        public delegate void ListRunsHandler(List<LiveMap_Run> list);
        protected void _SetRuns(List<LiveMap_Run> list)
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has refilled the box.
                this.Invoke(new ListRunsHandler(_SetRuns), new object[] { list });
                return;
            }
            // Remember the old selected.
            LiveMap_Run old = SelectedRun;
            // Reset the combo box.
            comboBox_Run.Items.Clear();
            // A null list throws here after the box has already been cleared, so the old items are
            // lost, and Invoke passes the error back to the calling thread. If no run was selected
            // before the refill, the box stays unselected, because the first-item fallback in
            // _SetSelectedRun is skipped.
            foreach (LiveMap_Run r in list)
                comboBox_Run.Items.Add(r);

            // Set the selection, if needed.
            if (old != null)
                _SetSelectedRun(old);
        }
        public delegate List<LiveMap_Run> ListRunsHandler_Get();
        /// <summary>
        /// The cast inside the foreach assumes that every item is a LiveMap_Run, which holds while
        /// only _SetRuns fills the box.
        /// </summary>
        protected List<LiveMap_Run> _GetRuns()
        {
            // Invoke returns object, so the list built on the UI thread is cast back.
            if (this.InvokeRequired)
                return (List<LiveMap_Run>)this.Invoke(new ListRunsHandler_Get(_GetRuns));

            List<LiveMap_Run> retList = new List<LiveMap_Run>();
            foreach (LiveMap_Run r in comboBox_Run.Items)
                retList.Add(r);
            return retList;
        }

        public LiveMap_Run SelectedRun
        {
            get { return _GetSelectedRun(); }
            set { _SetSelectedRun(value); }
        }
        // If in the list, move the selection
        // to the one given.
        public delegate void LiveMapRunHandler(LiveMap_Run run);
        /// <summary>
        /// Both the SelectedRun setter and a refill end here. For example, with items a and b and a
        /// run c that is not among them, SelectedItem leaves the index at -1, so a is selected.
        /// </summary>
        protected void _SetSelectedRun(LiveMap_Run run)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new LiveMapRunHandler(_SetSelectedRun), new object[] { run });
                return;
            }

            // Set the selected index, if it was given.
            if (run != null)
                comboBox_Run.SelectedItem = run;
            // A null run, or one not among the items, leaves the index at -1. In that case the
            // first item is chosen, and an empty box stays at -1.
            if (comboBox_Run.SelectedIndex < 0)
                comboBox_Run.SelectedIndex = comboBox_Run.Items.Count > 0 ? 0 : -1;
        }
        public delegate LiveMap_Run LiveMapRunHandler_Get();
        protected LiveMap_Run _GetSelectedRun()
        {
            if (this.InvokeRequired)
                return (LiveMap_Run)this.Invoke(new LiveMapRunHandler_Get(_GetSelectedRun));
            if (comboBox_Run.SelectedIndex < 0)
                return null;
            return (LiveMap_Run)comboBox_Run.SelectedItem;
        }

        /// <summary>
        /// Raised by the SelectedIndexChanged handler on the UI thread, only after the three text
        /// boxes show the new run.
        /// </summary>
        public event LiveMapRunHandler RunChanged;
        public Panel_ChooseLiveMapRun()
        {
            InitializeComponent();

            // Style the combobox.
            MyComboBoxRenderer m = new MyComboBoxRenderer();
            // The box is OwnerDrawFixed, so its items are drawn only through this handler.
            comboBox_Run.DrawItem += new DrawItemEventHandler(m.DrawItem);
        }

        private void comboBox_Run_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Update summary items based on the index selected.
                LiveMap_Run r = SelectedRun;
                // A null SelectedRun makes this line throw, so the boxes keep their old text and
                // RunChanged is not raised.
                textBox_Token.Text = r.Token;
                textBox_CreatedBy.Text = r.CreatedBy;
                // For example, an offset of 1.5 shows as "1.50 hrs", and -2 shows as "-2.00 hrs".
                textBox_TimeOffset.Text = r.TimeOffset.ToString("0.00 hrs");

                // Fire the changed run event.
                if (RunChanged != null)
                    RunChanged(r);

            }
            catch (Exception ex)
            {
                // Errors are logged instead of rethrown, so a failed refresh does not escape the
                // combo box event.
                ApplicationLogger.Instance.Log(ex.Message + " " + ex.StackTrace,
                    ApplicationLogger.Severity.Error);
            }
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The combo box is first in tab order, and its SelectedIndexChanged handler is attached
        /// here, which is what drives RunChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_Token = new Label();
            this.comboBox_Run = new ComboBox();
            this.label1 = new Label();
            this.label_CreatedBy = new Label();
            this.label_TimeOffset = new Label();
            this.textBox_Token = new TextBox();
            this.textBox_CreatedBy = new TextBox();
            this.textBox_TimeOffset = new TextBox();
            this.SuspendLayout();
            //
            // label_Token
            //
            this.label_Token.AutoSize = true;
            this.label_Token.Location = new Point(17, 67);
            this.label_Token.Name = "label_Token";
            this.label_Token.Size = new Size(41, 13);
            this.label_Token.TabIndex = 5;
            this.label_Token.Text = "Token:";
            //
            // comboBox_Run
            //
            this.comboBox_Run.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBox_Run.BackColor = SystemColors.Control;
            this.comboBox_Run.DrawMode = DrawMode.OwnerDrawFixed;
            this.comboBox_Run.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_Run.FlatStyle = FlatStyle.Flat;
            this.comboBox_Run.FormattingEnabled = true;
            this.comboBox_Run.Location = new Point(16, 34);
            this.comboBox_Run.Name = "comboBox_Run";
            this.comboBox_Run.Size = new Size(326, 21);
            this.comboBox_Run.TabIndex = 0;
            this.comboBox_Run.SelectedIndexChanged += new System.EventHandler(this.comboBox_Run_SelectedIndexChanged);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(17, 18);
            this.label1.Name = "label1";
            this.label1.Size = new Size(121, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Please choose the Run:";
            //
            // label_CreatedBy
            //
            this.label_CreatedBy.AutoSize = true;
            this.label_CreatedBy.Location = new Point(17, 90);
            this.label_CreatedBy.Name = "label_CreatedBy";
            this.label_CreatedBy.Size = new Size(62, 13);
            this.label_CreatedBy.TabIndex = 6;
            this.label_CreatedBy.Text = "Created By:";
            //
            // label_TimeOffset
            //
            this.label_TimeOffset.AutoSize = true;
            this.label_TimeOffset.Location = new Point(17, 112);
            this.label_TimeOffset.Name = "label_TimeOffset";
            this.label_TimeOffset.Size = new Size(64, 13);
            this.label_TimeOffset.TabIndex = 7;
            this.label_TimeOffset.Text = "Time Offset:";
            //
            // textBox_Token
            //
            this.textBox_Token.Location = new Point(93, 64);
            this.textBox_Token.Name = "textBox_Token";
            this.textBox_Token.ReadOnly = true;
            this.textBox_Token.Size = new Size(115, 20);
            this.textBox_Token.TabIndex = 1;
            //
            // textBox_CreatedBy
            //
            this.textBox_CreatedBy.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBox_CreatedBy.Location = new Point(93, 87);
            this.textBox_CreatedBy.Name = "textBox_CreatedBy";
            this.textBox_CreatedBy.ReadOnly = true;
            this.textBox_CreatedBy.Size = new Size(210, 20);
            this.textBox_CreatedBy.TabIndex = 2;
            //
            // textBox_TimeOffset
            //
            this.textBox_TimeOffset.Location = new Point(93, 109);
            this.textBox_TimeOffset.Name = "textBox_TimeOffset";
            this.textBox_TimeOffset.ReadOnly = true;
            this.textBox_TimeOffset.Size = new Size(115, 20);
            this.textBox_TimeOffset.TabIndex = 3;
            //
            // Panel_ChooseLiveMapRun
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.textBox_TimeOffset);
            this.Controls.Add(this.textBox_CreatedBy);
            this.Controls.Add(this.textBox_Token);
            this.Controls.Add(this.label_TimeOffset);
            this.Controls.Add(this.label_CreatedBy);
            this.Controls.Add(this.label_Token);
            this.Controls.Add(this.comboBox_Run);
            this.Controls.Add(this.label1);
            this.MinimumSize = new Size(200, 110);
            this.Name = "Panel_ChooseLiveMapRun";
            this.Size = new Size(358, 138);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label label_Token;
        private ComboBox comboBox_Run;
        private Label label1;
        private Label label_CreatedBy;
        private Label label_TimeOffset;
        private TextBox textBox_Token;
        private TextBox textBox_CreatedBy;
        private TextBox textBox_TimeOffset;
    }
}
