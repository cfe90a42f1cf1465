/*
 * Wizard page that lists this machine's serial port names in a drop-down list and exposes the
 * chosen one as SelectedPort. The constructor builds the controls, applies the themes and then
 * fills the list. RefreshPorts re-reads the ports and keeps the earlier choice if that port is
 * still present.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.Ports;

namespace ArmadilloWizardLib.Wizard_Pages
{
    public class Panel_ChooseAGM2s : UserControl
    {
		private System.ComponentModel.IContainer components;
		private Panel panel_Float;
		private ComboBox comboBox_COMPorts;
		private Label label1;
		private Label Label_Instructions;

        public Panel_ChooseAGM2s()
        {
            InitializeComponent();

            //Set up
            GarlaRo.Themes.Utility.SetupThemeForInfragisticsControls(this);
            GarlaRo.Themes.Utility.SetupThemeForWinformsControls(this);

			_UpdateCOMPorts();
        }

        /// <summary>
        /// If the old port is gone, Math.Min(Count - 1, 0) picks index 0 when any port exists (3
        /// ports: min(2, 0) = 0), or -1, meaning no selection, when there are none.
        /// </summary>
        protected void _UpdateCOMPorts()
        {
            // Read before Clear, because clearing the items drops the current selection.
            string lastSelectedPort = this.SelectedPort;

            string[] ports = SerialPort.GetPortNames();

            comboBox_COMPorts.Items.Clear();
            comboBox_COMPorts.Items.AddRange(ports);

            //Validate last selection
            if (lastSelectedPort != null && comboBox_COMPorts.Items.Contains(lastSelectedPort))
            {
                //Re-select
                this.SelectedPort = lastSelectedPort;
            }
            else
            {
                //Just select first
                comboBox_COMPorts.SelectedIndex = Math.Min(comboBox_COMPorts.Items.Count - 1, 0);
            }
        }

        public void RefreshPorts()
        {
            _UpdateCOMPorts();
        }

        public string SelectedPort
        {
            // Null when nothing is selected, for example when no ports were found.
            get { return (string)comboBox_COMPorts.SelectedItem; }
			set { comboBox_COMPorts.SelectedItem = value; }
        }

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
			this.panel_Float = new System.Windows.Forms.Panel();
			this.Label_Instructions = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBox_COMPorts = new System.Windows.Forms.ComboBox();
			this.panel_Float.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_Float
			// 
			this.panel_Float.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.panel_Float.Controls.Add(this.Label_Instructions);
			this.panel_Float.Controls.Add(this.label1);
			this.panel_Float.Controls.Add(this.comboBox_COMPorts);
			this.panel_Float.Location = new System.Drawing.Point(60, 78);
			this.panel_Float.Name = "panel_Float";
			this.panel_Float.Size = new System.Drawing.Size(327, 83);
			this.panel_Float.TabIndex = 1;
			// 
			// Label_Instructions
			// 
			this.Label_Instructions.AutoSize = true;
			this.Label_Instructions.Location = new System.Drawing.Point(13, 12);
			this.Label_Instructions.Name = "Label_Instructions";
			this.Label_Instructions.Size = new System.Drawing.Size(252, 13);
			this.Label_Instructions.TabIndex = 15;
			this.Label_Instructions.Text = "Please select the COM Port the AGM is attached to:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(14, 41);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "COM Port:";
			// 
			// comboBox_COMPorts
			// 
			this.comboBox_COMPorts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBox_COMPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_COMPorts.Location = new System.Drawing.Point(76, 38);
			this.comboBox_COMPorts.Name = "comboBox_COMPorts";
			this.comboBox_COMPorts.Size = new System.Drawing.Size(216, 21);
			this.comboBox_COMPorts.TabIndex = 1;
			// 
			// Panel_ChooseAGM2s
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel_Float);
			this.Name = "Panel_ChooseAGM2s";
			this.Size = new System.Drawing.Size(454, 240);
			this.panel_Float.ResumeLayout(false);
			this.panel_Float.PerformLayout();
			this.ResumeLayout(false);

		}
    }
}
