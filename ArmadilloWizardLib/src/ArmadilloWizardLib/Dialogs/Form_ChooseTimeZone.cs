/*
 * Shows a modal dialog that picks a time zone by its current UTC offset. The constructor loads the
 * registry zones once. Setting SelectedTimeZone copies that zone's offset into the hour and minute
 * up-downs. Any change to an up-down or to the check box rebuilds the list through
 * _UpdateTimeZonesInList. Each rebuild reselects the matching zone and then runs the selection
 * handler, which enables OK and copies the chosen item back into _selectedTimeZone. OK and Cancel
 * close the dialog only through their DialogResult values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GarlaRo;
using GarlaRo.Themes;
using MichaelBrumm.Globalization;
using MichaelBrumm.Win32;

namespace ArmadilloWizardLib.Dialogs
{
    /// <summary>
    /// Lists the zones whose current UTC offset equals the chosen hours and minutes, or every zone
    /// when the check box is set.
    /// </summary>
    public class Form_ChooseTimeZone : Form
    {
        /// <summary>
        /// Filled once in the constructor. Every rebuild of the list reads from this array and
        /// never reloads it.
        /// </summary>
        protected MichaelBrumm.Win32.Win32TimeZone[] _timeZones;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox CheckBox_ShowAllTimeZones;
        private Infragistics.Win.Misc.UltraButton Button_Reset;
        private System.Windows.Forms.ListBox ListBox_TimeZone;
        private Infragistics.Win.Misc.UltraButton Button_OK;
        private Infragistics.Win.Misc.UltraButton Button_Cancel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Minutes move in steps of 15 within -45..45. Hours range from -12 to 14.
        /// </summary>
        private System.Windows.Forms.NumericUpDown UpDown_Min;
        private System.Windows.Forms.NumericUpDown UpDown_Hours;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Callers can set this before showing the dialog to seed the offset and the selection.
        /// After the dialog closes, it returns the last zone picked in the list, or else the zone
        /// assigned most recently.
        /// </summary>
        public MichaelBrumm.Globalization.SimpleTimeZone SelectedTimeZone
        {
            get { return _selectedTimeZone; }
            set
            {
                _selectedTimeZone = value;

                if (_selectedTimeZone != null)
                {
                    // The offset uses DateTime.Now, so daylight saving affects it. Both parts
                    // carry the sign, e.g. -3:30 gives Hours -3 and Minutes -30. Values outside
                    // the up-down ranges make NumericUpDown throw ArgumentOutOfRangeException.
                    TimeSpan utcOffset = _selectedTimeZone.GetUtcOffset(DateTime.Now);
                    // Each assignment that changes a value fires numericUpDown_ValueChanged. The
                    // list is therefore rebuilt once with the new hours and the old minutes.
                    // Moving from 5:30 to -3:30, for example, briefly pairs -3 with 30, which
                    // gives -2:30.
                    UpDown_Hours.Value = utcOffset.Hours;
                    UpDown_Min.Value = utcOffset.Minutes;

                    // Runs even when neither up-down changed, so the list still reselects the new
                    // zone.
                    _UpdateTimeZonesInList();
                }
            }
        }
        /// <summary>
        /// Assigned directly, not through the property, so the up-downs stay at 0:00 until
        /// SelectedTimeZone is set.
        /// </summary>
        protected SimpleTimeZone _selectedTimeZone = GarlaRo.HM_Util.GetCurrentTimeZone();



        public Form_ChooseTimeZone()
        {
            InitializeComponent();

            // Must be loaded before anything calls _UpdateTimeZonesInList, which iterates it.
            _timeZones = GarlaRo.RegistryTimeZones.GetTimeZones();

            _UpdateControlColors();
        }

        /// <summary>
        /// Must run after InitializeComponent, because the theme helpers act on controls that
        /// already exist.
        /// </summary>
        protected void _UpdateControlColors()
        {
            Utility.SetupThemeForInfragisticsControls(this);
            Utility.SetupThemeForWinformsControls(this);
        }

        protected void _UpdateTimeZonesInList()
        {
            ListBox_TimeZone.Items.Clear();
            // Mixed signs subtract: hours 5 and minutes -30 give 4:30. A negative offset needs
            // both fields negative.
            TimeSpan ts = new TimeSpan((int)UpDown_Hours.Value, (int)UpDown_Min.Value, 0);
            foreach (Win32TimeZone tz in _timeZones)
            {
                // The zone's offset is taken at the current moment and compared exactly with ts. A
                // zone on daylight saving therefore matches only its shifted offset.
                TimeSpan tz_utcOffset = tz.GetUtcOffset(DateTime.Now);

                // In show-all mode every zone is added in array order, before the offset test. The
                // matching branch below then only handles selection, so no zone is added twice.
                if (CheckBox_ShowAllTimeZones.Checked)
                    ListBox_TimeZone.Items.Add(tz);

                if (tz_utcOffset == ts)
                {
                    if (!CheckBox_ShowAllTimeZones.Checked)
                        ListBox_TimeZone.Items.Add(tz);

                    // Selection only happens among zones with a matching offset, even when all
                    // zones are shown. If none matches, nothing is selected.
                    if (HM_Util.AreSameTimeZones(tz, _selectedTimeZone))
                        ListBox_TimeZone.SelectedItem = tz;
                }
            }
            ListBox_TimeZone.Refresh();

            // Clearing the items drops the selection, so this call keeps the OK button in step
            // even when nothing gets selected.
            ListBox_TimeZone_SelectedIndexChanged(this, null);
        }

        /// <summary>
        /// Both up-downs share this handler, so a change to either field rebuilds the list.
        /// </summary>
        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {
            _UpdateTimeZonesInList();
        }

        private void ListBox_TimeZone_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection, _selectedTimeZone keeps its previous value.
            Button_OK.Enabled = ListBox_TimeZone.SelectedIndex >= 0;
            if (ListBox_TimeZone.SelectedIndex >= 0)
                _selectedTimeZone = (SimpleTimeZone)ListBox_TimeZone.SelectedItem;
        }

        private void Button_Reset_Click(object sender, EventArgs e)
        {
            // Goes through the property so the up-downs and the list follow the new zone.
            SelectedTimeZone = HM_Util.GetUTCTimeZone();
        }

        private void CheckBox_ShowAllTimeZones_CheckedChanged(object sender, EventArgs e)
        {
            _UpdateTimeZonesInList();
        }

        /// <summary>
        /// Disposes the designer container, if one exists, before the base form releases its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the handlers that drive the rebuilds. OK and Cancel have no click handlers. Their
        /// DialogResult values, together with AcceptButton and CancelButton, close the dialog on
        /// click, Enter or Esc.
        /// </summary>
        private void InitializeComponent()
        {
            this.CheckBox_ShowAllTimeZones = new System.Windows.Forms.CheckBox();
            this.Button_Reset = new Infragistics.Win.Misc.UltraButton();
            this.ListBox_TimeZone = new System.Windows.Forms.ListBox();
            this.Button_OK = new Infragistics.Win.Misc.UltraButton();
            this.Button_Cancel = new Infragistics.Win.Misc.UltraButton();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.UpDown_Min = new System.Windows.Forms.NumericUpDown();
            this.UpDown_Hours = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.UpDown_Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UpDown_Hours)).BeginInit();
            this.SuspendLayout();
            // 
            // CheckBox_ShowAllTimeZones
            // 
            this.CheckBox_ShowAllTimeZones.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CheckBox_ShowAllTimeZones.AutoSize = true;
            this.CheckBox_ShowAllTimeZones.Location = new System.Drawing.Point(15, 177);
            this.CheckBox_ShowAllTimeZones.Name = "CheckBox_ShowAllTimeZones";
            this.CheckBox_ShowAllTimeZones.Size = new System.Drawing.Size(126, 17);
            this.CheckBox_ShowAllTimeZones.TabIndex = 40;
            this.CheckBox_ShowAllTimeZones.Text = "Show All Time Zones";
            this.CheckBox_ShowAllTimeZones.UseVisualStyleBackColor = true;
            this.CheckBox_ShowAllTimeZones.CheckedChanged += new System.EventHandler(this.CheckBox_ShowAllTimeZones_CheckedChanged);
            // 
            // Button_Reset
            // 
            this.Button_Reset.Location = new System.Drawing.Point(249, 18);
            this.Button_Reset.Name = "Button_Reset";
            this.Button_Reset.Size = new System.Drawing.Size(53, 20);
            this.Button_Reset.SupportThemes = false;
            this.Button_Reset.TabIndex = 39;
            this.Button_Reset.Text = "Reset";
            this.Button_Reset.Click += new System.EventHandler(this.Button_Reset_Click);
            // 
            // ListBox_TimeZone
            // 
            this.ListBox_TimeZone.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ListBox_TimeZone.FormattingEnabled = true;
            this.ListBox_TimeZone.Location = new System.Drawing.Point(15, 70);
            this.ListBox_TimeZone.Name = "ListBox_TimeZone";
            this.ListBox_TimeZone.Size = new System.Drawing.Size(340, 95);
            this.ListBox_TimeZone.TabIndex = 38;
            this.ListBox_TimeZone.SelectedIndexChanged += new System.EventHandler(this.ListBox_TimeZone_SelectedIndexChanged);
            // 
            // Button_OK
            // 
            this.Button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Button_OK.Location = new System.Drawing.Point(280, 177);
            this.Button_OK.Name = "Button_OK";
            this.Button_OK.Size = new System.Drawing.Size(75, 23);
            this.Button_OK.SupportThemes = false;
            this.Button_OK.TabIndex = 37;
            this.Button_OK.Text = "&OK";
            // 
            // Button_Cancel
            // 
            this.Button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Button_Cancel.Location = new System.Drawing.Point(199, 177);
            this.Button_Cancel.Name = "Button_Cancel";
            this.Button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.Button_Cancel.SupportThemes = false;
            this.Button_Cancel.TabIndex = 36;
            this.Button_Cancel.Text = "&Cancel";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 54);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(94, 13);
            this.label4.TabIndex = 35;
            this.label4.Text = "Select Time Zone:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(125, 20);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(10, 13);
            this.label3.TabIndex = 34;
            this.label3.Text = ":";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(184, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 33;
            this.label2.Text = "(HH:MM)";
            // 
            // UpDown_Min
            // 
            this.UpDown_Min.Increment = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.UpDown_Min.Location = new System.Drawing.Point(138, 18);
            this.UpDown_Min.Maximum = new decimal(new int[] {
            45,
            0,
            0,
            0});
            this.UpDown_Min.Minimum = new decimal(new int[] {
            45,
            0,
            0,
            -2147483648});
            this.UpDown_Min.Name = "UpDown_Min";
            this.UpDown_Min.Size = new System.Drawing.Size(40, 20);
            this.UpDown_Min.TabIndex = 32;
            this.UpDown_Min.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
            // 
            // UpDown_Hours
            // 
            this.UpDown_Hours.Location = new System.Drawing.Point(82, 18);
            this.UpDown_Hours.Maximum = new decimal(new int[] {
            14,
            0,
            0,
            0});
            this.UpDown_Hours.Minimum = new decimal(new int[] {
            12,
            0,
            0,
            -2147483648});
            this.UpDown_Hours.Name = "UpDown_Hours";
            this.UpDown_Hours.Size = new System.Drawing.Size(40, 20);
            this.UpDown_Hours.TabIndex = 31;
            this.UpDown_Hours.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 13);
            this.label1.TabIndex = 30;
            this.label1.Text = "Time Offset:";
            // 
            // Form_ChooseTimeZone
            // 
            this.AcceptButton = this.Button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Button_Cancel;
            this.ClientSize = new System.Drawing.Size(367, 219);
            this.ControlBox = false;
            this.Controls.Add(this.CheckBox_ShowAllTimeZones);
            this.Controls.Add(this.Button_Reset);
            this.Controls.Add(this.ListBox_TimeZone);
            this.Controls.Add(this.Button_OK);
            this.Controls.Add(this.Button_Cancel);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.UpDown_Min);
            this.Controls.Add(this.UpDown_Hours);
            this.Controls.Add(this.label1);
            this.MinimumSize = new System.Drawing.Size(375, 235);
            this.Name = "Form_ChooseTimeZone";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Choose Time Zone";
            ((System.ComponentModel.ISupportInitialize)(this.UpDown_Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UpDown_Hours)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
