namespace ArmadilloWizardLib.Dialogs
{
	partial class COMPortSelectionForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(COMPortSelectionForm));
			this.Label_Message = new System.Windows.Forms.Label();
			this.Button_OK = new Infragistics.Win.Misc.UltraButton();
			this.Button_Cancel = new Infragistics.Win.Misc.UltraButton();
			this.ComboBox_COMPort = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// Label_Message
			// 
			this.Label_Message.AutoSize = true;
			this.Label_Message.Location = new System.Drawing.Point(12, 9);
			this.Label_Message.Name = "Label_Message";
			this.Label_Message.Size = new System.Drawing.Size(248, 13);
			this.Label_Message.TabIndex = 2;
			this.Label_Message.Text = "Please select the port you would like to connect to:";
			// 
			// Button_OK
			// 
			this.Button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Button_OK.Location = new System.Drawing.Point(124, 71);
			this.Button_OK.Name = "Button_OK";
			this.Button_OK.Size = new System.Drawing.Size(75, 23);
			this.Button_OK.SupportThemes = false;
			this.Button_OK.TabIndex = 13;
			this.Button_OK.Text = "&OK";
			// 
			// Button_Cancel
			// 
			this.Button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Button_Cancel.Location = new System.Drawing.Point(205, 71);
			this.Button_Cancel.Name = "Button_Cancel";
			this.Button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.Button_Cancel.SupportThemes = false;
			this.Button_Cancel.TabIndex = 14;
			this.Button_Cancel.Text = "&Cancel";
			// 
			// ComboBox_COMPort
			// 
			this.ComboBox_COMPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.ComboBox_COMPort.FormattingEnabled = true;
			this.ComboBox_COMPort.Location = new System.Drawing.Point(15, 25);
			this.ComboBox_COMPort.Name = "ComboBox_COMPort";
			this.ComboBox_COMPort.Size = new System.Drawing.Size(265, 21);
			this.ComboBox_COMPort.TabIndex = 15;
			// 
			// MessageForm
			// 
			this.AcceptButton = this.Button_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Button_Cancel;
			this.ClientSize = new System.Drawing.Size(292, 106);
			this.Controls.Add(this.ComboBox_COMPort);
			this.Controls.Add(this.Button_Cancel);
			this.Controls.Add(this.Button_OK);
			this.Controls.Add(this.Label_Message);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(300, 140);
			this.Name = "MessageForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select a COM Port";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		/// <summary>
		/// OK and Cancel close the form through their DialogResult values. Enter and Esc trigger
		/// them through AcceptButton and CancelButton.
		/// </summary>
		private System.Windows.Forms.Label Label_Message;
		private Infragistics.Win.Misc.UltraButton Button_OK;
		private Infragistics.Win.Misc.UltraButton Button_Cancel;
		/// <summary>
		/// Items are filled at construction from SerialPort.GetPortNames and read back through
		/// SelectedPort.
		/// </summary>
		private System.Windows.Forms.ComboBox ComboBox_COMPort;



	}
}
