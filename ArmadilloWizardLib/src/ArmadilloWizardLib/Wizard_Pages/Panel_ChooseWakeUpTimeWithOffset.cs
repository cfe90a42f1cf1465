/*
 * Lets the user pick a wake-up time for the AGMs within a 30-day window that starts at the units'
 * current time. That time is shown in local time, derived from a GMT value plus the hour offset in
 * panel_TimeOffset. _SetCurrentTime turns the stored GMT time into local time, resets the picker's
 * bounds and, until the user edits the picker, its value. It runs on a new CurrentAGMTime, an
 * OffsetHours assignment and a user change of the offset. The _programmatic_change flag keeps
 * these code-driven updates from counting as user edits, and setters called off the UI thread are
 * marshalled back through Invoke.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ArmadilloWizardLib.Wizard_Pages
{
    public class Panel_ChooseWakeUpTimeWithOffset : UserControl
    {
        /// <summary>
        /// Set while code changes the offset panel or the picker, so their change handlers ignore
        /// that change.
        /// </summary>
        private bool _programmatic_change = false;
        /// <summary>
        /// DateTime.MinValue in either time field means no unit time is known yet.
        /// </summary>
        private DateTime _currentAGMTime_GMT = DateTime.MinValue;
        private DateTime _currentAGMTime_Local = DateTime.MinValue;
        /// <summary>
        /// Set by the first user edit of the picker and never cleared in this class; from then on
        /// new unit times move only the picker's bounds.
        /// </summary>
        private bool _user_changed_wakeup_time = false;

        private DateTime _wakeUpDate = DateTime.MinValue;
        public DateTime CurrentAGMTime { get { return _currentAGMTime_GMT; } set { _SetCurrentTime(value); } }
        public bool ClearWakeUpAlarm { get { return checkBox_ClearAlarm.Checked; } set { _SetClearWakeupAlarm(value); } }
        /// <summary>
        /// The picker value is in local (offset) time, not GMT.
        /// </summary>
        public DateTime WakeUpDate { get { return dateTimePicker_WakeUpTime.Value; } }
        /// <summary>
        /// The guard stops panel_TimeOffset_TimeChanged from recomputing a second time, since the
        /// recompute is done here directly. The finally block clears the flag even if the panel
        /// throws.
        /// </summary>
        public double OffsetHours { get { return panel_TimeOffset.OffsetHours; } set { _programmatic_change = true; try { panel_TimeOffset.OffsetHours = value; _SetCurrentTime(_currentAGMTime_GMT); } finally { _programmatic_change = false; } } }
        public string Status { set { _SetStatusText(value); } }
        /// <summary>
        /// MaxDate is the local unit time plus this many days.
        /// </summary>
        protected const int MAX_HIBERNATE_DAYS = 30;

        public Panel_ChooseWakeUpTimeWithOffset()
        {
            InitializeComponent();
            // Now minus the offset, so the local time computed from it comes out as the PC's
            // current time and the picker is enabled with that value.
            this.CurrentAGMTime = DateTime.Now.AddHours(this.OffsetHours * -1.0d);
        }

        protected void _AdjustMaximums()
        {
            // Skipped while no unit time is set. Example: a local time of 12:00 on a day gives
            // MinDate 12:00 that day and MaxDate 12:00 thirty days later.
            if (_currentAGMTime_Local > DateTime.MinValue)
            {
                // The old maximum is lifted first; a unit time more than 30 days past the old one
                // would otherwise be a minimum above it, which the picker rejects.
                dateTimePicker_WakeUpTime.MaxDate = DateTimePicker.MaximumDateTime;
                dateTimePicker_WakeUpTime.MinDate = _currentAGMTime_Local;
                dateTimePicker_WakeUpTime.MaxDate = _currentAGMTime_Local.AddDays(MAX_HIBERNATE_DAYS);
            }
        }
        public void ShowError(string s)
        {
            // Invoke waits until the call rerun on the UI thread returns.
            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_String(this.ShowError), s);
            }
            else
            {
                new GarlaRo.Dialogs.MessageForm().ShowMsg(this, "Error", s, GarlaRo.Dialogs.MessageForm.MessageFormType.OK);
            }
            
        }

        /// <summary>
        /// Assigning Checked raises checkBox_ClearAlarm_CheckedChanged, which sets the picker's
        /// enabled state to match.
        /// </summary>
        protected void _SetClearWakeupAlarm(bool b)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_Bool(_SetClearWakeupAlarm), b);
            }
            else
            {
                checkBox_ClearAlarm.Checked = b;
            }
        }
        private void _SetStatusText(string s)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_String(this._SetStatusText), s);
            }
            else
            {
                label_Status.Text = s;
            }
        }

        private void _SetCurrentTime(DateTime dt_GMT) 
        {

            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_DateTime(this._SetCurrentTime), dt_GMT);
            }
            else
            {
                _currentAGMTime_GMT = dt_GMT;
                // The bounds and value stay as they were; only the picker is disabled.
                if (dt_GMT == DateTime.MinValue)
                {
                    // Special case of current agm time not being set
                    _currentAGMTime_Local = DateTime.MinValue;
                    dateTimePicker_WakeUpTime.Enabled = false;
                    return;
                }
                // Example: GMT 10:00 with OffsetHours 2 gives local 12:00.
                _currentAGMTime_Local = _currentAGMTime_GMT.AddHours(this.OffsetHours);
                // Bounds come first because DateTimePicker rejects a Value outside
                // MinDate..MaxDate. The guard also covers them, because a new MinDate can move
                // the Value, which is no user choice either.
                _programmatic_change = true;
                _AdjustMaximums();
                // Once the user has edited the picker, that choice is kept, unless the new MinDate
                // pushes it forward.
                if (!_user_changed_wakeup_time)
                {
                    dateTimePicker_WakeUpTime.Value = _currentAGMTime_Local;

                }
                _programmatic_change = false;
                // A ticked "Clear Wake Up Alarm" keeps the picker locked.
                dateTimePicker_WakeUpTime.Enabled = !checkBox_ClearAlarm.Checked;
            }
            
        }

        /// <summary>
        /// A user change of the offset reapplies it to the stored GMT time; if that time is still
        /// MinValue, the picker stays disabled.
        /// </summary>
        private void panel_TimeOffset_TimeChanged(object sender, EventArgs e)
        {
            if (_programmatic_change) return; 
            _SetCurrentTime(_currentAGMTime_GMT);
            
        }

        /// <summary>
        /// Only the enabled state changes; the picker value is kept.
        /// </summary>
        private void checkBox_ClearAlarm_CheckedChanged(object sender, EventArgs e)
        {
            this.dateTimePicker_WakeUpTime.Enabled = !checkBox_ClearAlarm.Checked;
        }

        private void dateTimePicker_WakeUpTime_ValueChanged(object sender, EventArgs e)
        {
            if (_programmatic_change) return; 
            _user_changed_wakeup_time = true;
            _wakeUpDate = dateTimePicker_WakeUpTime.Value;
        }


        /// <summary>
        /// Invoke_Bool, Invoke_DateTime and Invoke_String are the delegate types the setters above
        /// pass to Invoke.
        /// </summary>
        public delegate void Invoke_Empty();
        public delegate void Invoke_Bool(bool b);
        public delegate void Invoke_DateTime(DateTime dt);
        public delegate void Invoke_String(string s);

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panelFloat;
        private System.Windows.Forms.GroupBox groupBox_TimeToWakeUp;
        private ArmadilloWizardLib.Dialogs.Panel_TimeOffset panel_TimeOffset;
        private System.Windows.Forms.CheckBox checkBox_ClearAlarm;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.DateTimePicker dateTimePicker_WakeUpTime;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label_Status;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The picker starts disabled and shows dates as yyyy/MM/dd HH:mm:ss; the constructor's
        /// first time assignment enables it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelFloat = new System.Windows.Forms.Panel();
            this.groupBox_TimeToWakeUp = new System.Windows.Forms.GroupBox();
            this.label_Status = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.dateTimePicker_WakeUpTime = new System.Windows.Forms.DateTimePicker();
            this.checkBox_ClearAlarm = new System.Windows.Forms.CheckBox();
            this.panel_TimeOffset = new ArmadilloWizardLib.Dialogs.Panel_TimeOffset();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelFloat.SuspendLayout();
            this.groupBox_TimeToWakeUp.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelFloat
            // 
            this.panelFloat.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panelFloat.Controls.Add(this.groupBox_TimeToWakeUp);
            this.panelFloat.Controls.Add(this.panel_TimeOffset);
            this.panelFloat.Location = new System.Drawing.Point(17, 12);
            this.panelFloat.MinimumSize = new System.Drawing.Size(335, 0);
            this.panelFloat.Name = "panelFloat";
            this.panelFloat.Size = new System.Drawing.Size(377, 165);
            this.panelFloat.TabIndex = 0;
            // 
            // groupBox_TimeToWakeUp
            // 
            this.groupBox_TimeToWakeUp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_TimeToWakeUp.Controls.Add(this.label_Status);
            this.groupBox_TimeToWakeUp.Controls.Add(this.label5);
            this.groupBox_TimeToWakeUp.Controls.Add(this.dateTimePicker_WakeUpTime);
            this.groupBox_TimeToWakeUp.Controls.Add(this.checkBox_ClearAlarm);
            this.groupBox_TimeToWakeUp.Location = new System.Drawing.Point(7, 84);
            this.groupBox_TimeToWakeUp.Name = "groupBox_TimeToWakeUp";
            this.groupBox_TimeToWakeUp.Size = new System.Drawing.Size(364, 74);
            this.groupBox_TimeToWakeUp.TabIndex = 1;
            this.groupBox_TimeToWakeUp.TabStop = false;
            this.groupBox_TimeToWakeUp.Text = "Enter Time to Wake Up:";
            // 
            // label_Status
            // 
            this.label_Status.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label_Status.Location = new System.Drawing.Point(17, 49);
            this.label_Status.Name = "label_Status";
            this.label_Status.Size = new System.Drawing.Size(329, 13);
            this.label_Status.TabIndex = 11;
            this.label_Status.Text = "<Status>";
            this.label_Status.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(160, 26);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(16, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "or";
            // 
            // dateTimePicker_WakeUpTime
            // 
            this.dateTimePicker_WakeUpTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dateTimePicker_WakeUpTime.CustomFormat = "yyyy/MM/dd HH:mm:ss";
            this.dateTimePicker_WakeUpTime.Enabled = false;
            this.dateTimePicker_WakeUpTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker_WakeUpTime.Location = new System.Drawing.Point(197, 22);
            this.dateTimePicker_WakeUpTime.Name = "dateTimePicker_WakeUpTime";
            this.dateTimePicker_WakeUpTime.Size = new System.Drawing.Size(149, 20);
            this.dateTimePicker_WakeUpTime.TabIndex = 9;
            this.dateTimePicker_WakeUpTime.ValueChanged += new System.EventHandler(this.dateTimePicker_WakeUpTime_ValueChanged);
            // 
            // checkBox_ClearAlarm
            // 
            this.checkBox_ClearAlarm.AutoSize = true;
            this.checkBox_ClearAlarm.Location = new System.Drawing.Point(20, 25);
            this.checkBox_ClearAlarm.Name = "checkBox_ClearAlarm";
            this.checkBox_ClearAlarm.Size = new System.Drawing.Size(128, 17);
            this.checkBox_ClearAlarm.TabIndex = 8;
            this.checkBox_ClearAlarm.Text = "Clear Wake Up Alarm";
            this.toolTip.SetToolTip(this.checkBox_ClearAlarm, "Removes any wake up alarm on the AGMs");
            this.checkBox_ClearAlarm.UseVisualStyleBackColor = true;
            this.checkBox_ClearAlarm.CheckedChanged += new System.EventHandler(this.checkBox_ClearAlarm_CheckedChanged);
            // 
            // panel_TimeOffset
            // 
            this.panel_TimeOffset.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_TimeOffset.Location = new System.Drawing.Point(3, 3);
            this.panel_TimeOffset.MinimumSize = new System.Drawing.Size(330, 75);
            this.panel_TimeOffset.Name = "panel_TimeOffset";
            this.panel_TimeOffset.OffsetHours = 0D;
            this.panel_TimeOffset.Size = new System.Drawing.Size(372, 75);
            this.panel_TimeOffset.TabIndex = 0;
            this.panel_TimeOffset.TimeChanged += new System.EventHandler(this.panel_TimeOffset_TimeChanged);
            // 
            // Panel_ChooseWakeUpTimeWithOffset
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelFloat);
            this.Name = "Panel_ChooseWakeUpTimeWithOffset";
            this.Size = new System.Drawing.Size(415, 194);
            this.panelFloat.ResumeLayout(false);
            this.groupBox_TimeToWakeUp.ResumeLayout(false);
            this.groupBox_TimeToWakeUp.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
