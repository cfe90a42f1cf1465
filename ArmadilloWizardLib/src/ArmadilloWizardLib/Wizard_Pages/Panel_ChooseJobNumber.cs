/*
 * Shows a drop-down of jobs on a wizard page, shows the chosen job's customer below it, and raises
 * JobNumberChanged when the selection moves. JobNumbers may be set from any thread because
 * _SetJobs re-runs itself on the UI thread. A refill keeps the previous job selected if it is
 * still present, otherwise it picks the first job, and listeners hear of either change through the
 * combo's SelectedIndexChanged handler.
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
    public class Panel_ChooseJobNumber : UserControl
    {
        /// <summary>
        /// Holds the same list object last passed to _SetJobs, not a copy; the constructor starts
        /// it empty so the getter has a list before any set.
        /// </summary>
        protected List<JobNumber> _jobs;
        public List<JobNumber> JobNumbers
        {
            get { return _jobs; }
            set { _SetJobs(value); }
        }
        public delegate void ListJobsHandler(List<JobNumber> list);
        protected void _SetJobs(List<JobNumber> list)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ListJobsHandler(_SetJobs), new object[] {list});
                return;
            }
            // Remember the old selected.
            JobNumber old = SelectedJob;

            // Clear the list and set the jobs.
            _jobs = list;

            // Reset the combo box.
            comboBox_JobNumber.Items.Clear();
            foreach (JobNumber j in list)
                comboBox_JobNumber.Items.Add(j);
            // Set the selected option; with the old one gone, the first job is chosen.
            if (old != null)
                comboBox_JobNumber.SelectedItem = old;
            // Clearing the items leaves the index at -1, so if the old job is missing or there was
            // none, the first job is chosen; e.g. old J2 with new list [J1, J3] ends on J1, while
            // an empty list stays at -1.
            if (comboBox_JobNumber.SelectedIndex < 0)
                comboBox_JobNumber.SelectedIndex = comboBox_JobNumber.Items.Count > 0 ? 0 : -1;
        }

        public JobNumber SelectedJob
        {
            get
            {
                if (comboBox_JobNumber.SelectedIndex < 0)
                    return null;
                return (JobNumber)comboBox_JobNumber.SelectedItem;
            }
            set
            {
                comboBox_JobNumber.SelectedItem = value;
            }
        }

        public delegate void JobNumberHandler(JobNumber job);
        public event JobNumberHandler JobNumberChanged;
        public Panel_ChooseJobNumber()
        {
            _jobs = new List<JobNumber>();
            InitializeComponent();

            // Style the combobox.
            MyComboBoxRenderer m = new MyComboBoxRenderer();
            // The combo uses OwnerDrawFixed, so this DrawItem handler is what paints its items.
            comboBox_JobNumber.DrawItem += new DrawItemEventHandler(m.DrawItem);
        }

        /// <summary>
        /// Runs on every selection change, including those made by _SetJobs; with no selection the
        /// cast gives null, reading JobCustomer throws, and the exception is logged instead of the
        /// event being raised.
        /// </summary>
        private void comboBox_JobNumber_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Update summary items based on the index selected.
                JobNumber j = (JobNumber)comboBox_JobNumber.SelectedItem;
                label_CustomerName.Text = j.JobCustomer;

                // Fire the changed job event.
                if (JobNumberChanged != null)
                    JobNumberChanged(j);

            }
            catch (Exception ex)
            {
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

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.comboBox_JobNumber = new ComboBox();
            this.label_CustomerName = new Label();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(17, 11);
            this.label1.Name = "label1";
            this.label1.Size = new Size(118, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please choose the Job:";
            //
            // comboBox_JobNumber
            //
            this.comboBox_JobNumber.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBox_JobNumber.BackColor = SystemColors.Control;
            this.comboBox_JobNumber.DrawMode = DrawMode.OwnerDrawFixed;
            this.comboBox_JobNumber.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_JobNumber.Location = new Point(16, 27);
            this.comboBox_JobNumber.Name = "comboBox_JobNumber";
            this.comboBox_JobNumber.Size = new Size(334, 21);
            this.comboBox_JobNumber.TabIndex = 1;
            this.comboBox_JobNumber.SelectedIndexChanged += new System.EventHandler(this.comboBox_JobNumber_SelectedIndexChanged);
            //
            // label_CustomerName
            //
            this.label_CustomerName.AutoSize = true;
            this.label_CustomerName.Location = new Point(17, 54);
            this.label_CustomerName.Name = "label_CustomerName";
            this.label_CustomerName.Size = new Size(82, 13);
            this.label_CustomerName.TabIndex = 2;
            this.label_CustomerName.Text = "Customer Name";
            //
            // Panel_ChooseJobNumber
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label_CustomerName);
            this.Controls.Add(this.comboBox_JobNumber);
            this.Controls.Add(this.label1);
            this.Name = "Panel_ChooseJobNumber";
            this.Size = new Size(366, 93);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label label1;
        private ComboBox comboBox_JobNumber;
        private Label label_CustomerName;
    }
}
