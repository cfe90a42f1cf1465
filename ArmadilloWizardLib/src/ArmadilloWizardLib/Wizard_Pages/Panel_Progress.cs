/*
 * Shows the progress of a long-running operation on the wizard page: a caption, an overall
 * progress bar, and an owner-drawn list of status, per-AGM progress and error lines. Each public
 * method checks InvokeRequired and, if needed, calls itself again on the UI thread through
 * Control.Invoke with a matching delegate, so worker threads can report directly. Progress lines
 * are kept in _progressItems so that later updates change the same list entry instead of adding a
 * new one. New list entries go through _AddItem, which also scrolls to them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using GarlaRo.Themes;
using GarlaRo.Themes.Renderers;

using ArmadilloWizardLib.Comm;

namespace ArmadilloWizardLib.Wizard_Pages
{
    /// <summary>
    /// Progress page: a caption, an overall progress bar and a list with one line per status
    /// message, one progress line per AGM and a red line per error. Every public method may be
    /// called from a worker thread; it re-runs itself on the UI thread through Invoke.
    /// </summary>
    public class Panel_Progress : UserControl
    {
        /// <summary>
        /// These delegate types match the signatures of the public methods below, so each method
        /// can hand itself to Invoke. A new public method with a different signature needs its own
        /// delegate here.
        /// </summary>
        public delegate void Invoke_Cursor(Cursor c);
        public delegate void Invoke_String(string s);
        public delegate void Invoke_Int(int i);
        public delegate void Invoke_AGMString(AGMInfo agm, string s);
        public delegate void Invoke_AGMStringDouble(AGMInfo agm, string s, double percent);
        public delegate void Invoke_AGMException(AGMInfo agm, Exception e);

        /// <summary>
        /// The progress line of each AGM, updated in place by UpdateAGMStatusWithPercentage.
        /// </summary>
        protected Dictionary<AGMInfo, ProgressListBoxRenderItem> _progressItems = new Dictionary<AGMInfo, ProgressListBoxRenderItem>();

        public Panel_Progress()
        {
            // This call must come first, because it creates ListBox_Status, Label_Progress and
            // ProgressBar_Total, which the next lines and every public method use.
            InitializeComponent();

            // InitializeComponent sets ListBox_Status to OwnerDrawFixed, so its entries are
            // painted only by this handler. The list holds renderer objects rather than plain
            // strings.
            ListBox_Status.DrawItem += new DrawItemEventHandler(new ListBoxRenderer().ListBox_Custom_DrawItem);

            // Theming runs after InitializeComponent so the child controls already exist.
            Utility.SetupThemeForInfragisticsControls(this);
            Utility.SetupThemeForWinformsControls(this);
        }

        #region Public methods

        public void SetPaneCursor(Cursor c)
        {
            // Invoke blocks the calling thread until the UI thread has run the delegate, which
            // re-enters this method with InvokeRequired false. The return keeps the body from also
            // running on the worker thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_Cursor(SetPaneCursor), c);
                return;
            }
            this.Cursor = c;
        }

        public void SetProgressLabel(string s)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_String(SetProgressLabel), s);
                return;
            }
            Label_Progress.Text = s;
        }

        public void SetProgressMax(int max)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_Int(SetProgressMax), max);
                return;
            }
            ProgressBar_Total.Maximum = max;
        }

        public void SetProgressValue(int value)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_Int(SetProgressValue), value);
                return;
            }
            // Values above Maximum are clamped: with Maximum 10, a value of 12 sets the bar to 10.
            ProgressBar_Total.Value = Math.Min(value, ProgressBar_Total.Maximum);
        }

        public void IncrementProgressValueBy(int step)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_Int(IncrementProgressValueBy), step);
                return;
            }
            // This goes through SetProgressValue so the same clamp applies: Value 8, Maximum 10
            // and step 5 give 10.
            SetProgressValue(ProgressBar_Total.Value + step);
        }

        /// <summary>
        /// Appends "name: text" to the list.
        /// </summary>
        public void AddAGMStatus(AGMInfo agm, string s)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_AGMString(AddAGMStatus), agm, s);
                return;
            }
            _AddItem(new ColoredString(_FormatAGMText(agm, s)));
        }

        /// <summary>
        /// Shows the AGM's progress line with the text and a bar filled to percent (0..1). The
        /// line is added on the first call and updated afterwards.
        /// </summary>
        public void UpdateAGMStatusWithPercentage(AGMInfo agm, string s, double percent)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_AGMStringDouble(UpdateAGMStatusWithPercentage), agm, s, percent);
                return;
            }

            ProgressListBoxRenderItem item;
            // On the first call for an AGM, the entry is created, remembered and appended. Later
            // calls only change that entry. agm must not be null here, because Dictionary rejects
            // null keys.
            if (!_progressItems.TryGetValue(agm, out item))
            {
                item = new ProgressListBoxRenderItem();
                _progressItems[agm] = item;
                _AddItem(item);
            }
            // For example, AGMName "A1", s "Uploading" and percent 0.456 give "A1: Uploading
            // (46%)" under en-US formatting.
            item.Text = _FormatAGMText(agm, s) + " (" + percent.ToString("P0") + ")";
            item.Percent = percent;
            // Changing the item's properties does not notify the ListBox, so a repaint is forced
            // here to show the new text and bar.
            ListBox_Status.Invalidate();
        }

        /// <summary>
        /// Appends the exception as a red line. agm may be null when it is not known.
        /// </summary>
        public void AddExceptionToAGM(AGMInfo agm, Exception e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_AGMException(AddExceptionToAGM), agm, e);
                return;
            }
            ExceptionRenderItem item = new ExceptionRenderItem(e);
            // _FormatAGMText turns a null agm into "Unknown AGM", so e.Message is shown either
            // way.
            item.ExceptionText = _FormatAGMText(agm, e.Message);
            _AddItem(item);
        }

        #endregion

        #region Supporting functions

        protected string _FormatAGMText(AGMInfo agm, string s)
        {
            // For example, a null agm with s "Timeout" gives "Unknown AGM: Timeout".
            return (agm == null ? "Unknown AGM" : agm.AGMName) + ": " + s;
        }

        /// <summary>
        /// Adds the item and scrolls it into view.
        /// </summary>
        private void _AddItem(object item)
        {
            // Add returns the new item's index, which is the last index because items are only
            // appended. Setting TopIndex to it scrolls the newest line into view.
            int index = ListBox_Status.Items.Add(item);
            ListBox_Status.TopIndex = index;
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label Label_Progress;
        private System.Windows.Forms.ProgressBar ProgressBar_Total;
        private System.Windows.Forms.ListBox ListBox_Status;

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
            this.Label_Progress = new System.Windows.Forms.Label();
            this.ProgressBar_Total = new System.Windows.Forms.ProgressBar();
            this.ListBox_Status = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // Label_Progress
            // 
            this.Label_Progress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Label_Progress.Location = new System.Drawing.Point(9, 6);
            this.Label_Progress.Name = "Label_Progress";
            this.Label_Progress.Size = new System.Drawing.Size(436, 16);
            this.Label_Progress.TabIndex = 0;
            this.Label_Progress.Text = "Progress";
            // 
            // ProgressBar_Total
            // 
            this.ProgressBar_Total.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ProgressBar_Total.Location = new System.Drawing.Point(9, 25);
            this.ProgressBar_Total.Name = "ProgressBar_Total";
            this.ProgressBar_Total.Size = new System.Drawing.Size(436, 18);
            this.ProgressBar_Total.TabIndex = 1;
            // 
            // ListBox_Status
            // 
            this.ListBox_Status.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ListBox_Status.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ListBox_Status.IntegralHeight = false;
            this.ListBox_Status.Location = new System.Drawing.Point(9, 50);
            this.ListBox_Status.Name = "ListBox_Status";
            this.ListBox_Status.Size = new System.Drawing.Size(436, 182);
            this.ListBox_Status.TabIndex = 2;
            // 
            // Panel_Progress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ListBox_Status);
            this.Controls.Add(this.ProgressBar_Total);
            this.Controls.Add(this.Label_Progress);
            this.Name = "Panel_Progress";
            this.Size = new System.Drawing.Size(454, 240);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
