/*
 * Holds an offset from GMT in hours on a numeric up-down and re-raises that control's value
 * changes as TimeChanged. The time-zone button writes the chosen zone's current offset through
 * OffsetHours, which goes through the same up-down and so raises TimeChanged as well.
 */
using System;
using System.Windows.Forms;

using GarlaRo.Themes;

namespace ArmadilloWizardLib.Dialogs
{
    /// <summary>
    /// Offset of local time from GMT, in hours. It can be typed in quarter hours or taken from a
    /// time zone chosen in Form_ChooseTimeZone.
    /// </summary>
    public class Panel_TimeOffset : UserControl
    {
        /// <summary>
        /// Raised whenever the offset changes, also when it is set through OffsetHours.
        /// </summary>
        public event System.EventHandler TimeChanged;

        public double OffsetHours
        {
            get { return (double)UpDown_OffsetHours.Value; }
            // The up-down accepts -12 to 14 hours, as set in InitializeComponent, and
            // NumericUpDown throws ArgumentOutOfRangeException outside that range. Values off the
            // quarter-hour step, such as 5.75, are kept as given.
            set { UpDown_OffsetHours.Value = (decimal)value; }
        }

        public Panel_TimeOffset()
        {
            InitializeComponent();

            Utility.SetupThemeForInfragisticsControls(this);
            Utility.SetupThemeForWinformsControls(this);
        }

        #region Event handlers

        private void UpDown_OffsetHours_ValueChanged(object sender, EventArgs e)
        {
            // NumericUpDown raises ValueChanged only when the value differs, so setting the same
            // offset again raises no TimeChanged.
            if (TimeChanged != null)
            {
                TimeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Takes the current UTC offset (daylight saving included) of the chosen zone.
        /// </summary>
        private void Button_TimeZone_Click(object sender, EventArgs e)
        {
            using (Form_ChooseTimeZone dlg = new Form_ChooseTimeZone())
            {
                if (dlg.ShowDialog(this) == DialogResult.OK && dlg.SelectedTimeZone != null)
                {
                    // The offset is taken at the current time, so it follows today's
                    // daylight-saving state; 5 hours 30 minutes becomes 5.5. Cancelling or
                    // choosing no zone leaves the offset unchanged.
                    OffsetHours = dlg.SelectedTimeZone.GetUtcOffset(DateTime.Now).TotalHours;
                }
            }
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox GroupBox_TimeOffset;
        private System.Windows.Forms.Label Label_Offset;
        private System.Windows.Forms.NumericUpDown UpDown_OffsetHours;
        private System.Windows.Forms.Label Label_Hours;
        private System.Windows.Forms.Button Button_TimeZone;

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
            this.GroupBox_TimeOffset = new System.Windows.Forms.GroupBox();
            this.Label_Offset = new System.Windows.Forms.Label();
            this.UpDown_OffsetHours = new System.Windows.Forms.NumericUpDown();
            this.Label_Hours = new System.Windows.Forms.Label();
            this.Button_TimeZone = new System.Windows.Forms.Button();
            this.GroupBox_TimeOffset.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.UpDown_OffsetHours)).BeginInit();
            this.SuspendLayout();
            // 
            // GroupBox_TimeOffset
            // 
            this.GroupBox_TimeOffset.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.GroupBox_TimeOffset.Controls.Add(this.Label_Offset);
            this.GroupBox_TimeOffset.Controls.Add(this.UpDown_OffsetHours);
            this.GroupBox_TimeOffset.Controls.Add(this.Label_Hours);
            this.GroupBox_TimeOffset.Controls.Add(this.Button_TimeZone);
            this.GroupBox_TimeOffset.Location = new System.Drawing.Point(4, 3);
            this.GroupBox_TimeOffset.Name = "GroupBox_TimeOffset";
            this.GroupBox_TimeOffset.Size = new System.Drawing.Size(322, 68);
            this.GroupBox_TimeOffset.TabIndex = 0;
            this.GroupBox_TimeOffset.TabStop = false;
            this.GroupBox_TimeOffset.Text = "Local Time Offset:";
            // 
            // Label_Offset
            // 
            this.Label_Offset.AutoSize = true;
            this.Label_Offset.Location = new System.Drawing.Point(14, 29);
            this.Label_Offset.Name = "Label_Offset";
            this.Label_Offset.Size = new System.Drawing.Size(52, 13);
            this.Label_Offset.TabIndex = 0;
            this.Label_Offset.Text = "GMT +/-:";
            // 
            // UpDown_OffsetHours
            // 
            this.UpDown_OffsetHours.DecimalPlaces = 2;
            this.UpDown_OffsetHours.Increment = new decimal(new int[] { 25, 0, 0, 131072 });
            this.UpDown_OffsetHours.Location = new System.Drawing.Point(72, 26);
            this.UpDown_OffsetHours.Maximum = new decimal(new int[] { 14, 0, 0, 0 });
            this.UpDown_OffsetHours.Minimum = new decimal(new int[] { 12, 0, 0, -2147483648 });
            this.UpDown_OffsetHours.Name = "UpDown_OffsetHours";
            this.UpDown_OffsetHours.Size = new System.Drawing.Size(60, 20);
            this.UpDown_OffsetHours.TabIndex = 1;
            this.UpDown_OffsetHours.ValueChanged += new System.EventHandler(this.UpDown_OffsetHours_ValueChanged);
            // 
            // Label_Hours
            // 
            this.Label_Hours.AutoSize = true;
            this.Label_Hours.Location = new System.Drawing.Point(138, 29);
            this.Label_Hours.Name = "Label_Hours";
            this.Label_Hours.Size = new System.Drawing.Size(33, 13);
            this.Label_Hours.TabIndex = 2;
            this.Label_Hours.Text = "hours";
            // 
            // Button_TimeZone
            // 
            this.Button_TimeZone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_TimeZone.Location = new System.Drawing.Point(206, 24);
            this.Button_TimeZone.Name = "Button_TimeZone";
            this.Button_TimeZone.Size = new System.Drawing.Size(100, 23);
            this.Button_TimeZone.TabIndex = 3;
            this.Button_TimeZone.Text = "Time Zone...";
            this.Button_TimeZone.UseVisualStyleBackColor = true;
            this.Button_TimeZone.Click += new System.EventHandler(this.Button_TimeZone_Click);
            // 
            // Panel_TimeOffset
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.GroupBox_TimeOffset);
            this.MinimumSize = new System.Drawing.Size(330, 75);
            this.Name = "Panel_TimeOffset";
            this.Size = new System.Drawing.Size(330, 75);
            this.GroupBox_TimeOffset.ResumeLayout(false);
            this.GroupBox_TimeOffset.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.UpDown_OffsetHours)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
