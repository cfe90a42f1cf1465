namespace ArmadilloWizardLib.Dialogs
{
	partial class Form_EnterIP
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_EnterIP));
			this.Label_Message = new System.Windows.Forms.Label();
			this.Label_IP = new System.Windows.Forms.Label();
			this.TextBox_IP = new System.Windows.Forms.TextBox();
			this.Label_Port = new System.Windows.Forms.Label();
			this.NumericUpDown_Port = new System.Windows.Forms.NumericUpDown();
			this.Button_OK = new Infragistics.Win.Misc.UltraButton();
			this.Button_Cancel = new Infragistics.Win.Misc.UltraButton();
			((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_Port)).BeginInit();
			this.SuspendLayout();
			// 
			// Label_Message
			// 
			this.Label_Message.AutoSize = true;
			this.Label_Message.Location = new System.Drawing.Point(12, 9);
			this.Label_Message.Name = "Label_Message";
			this.Label_Message.Size = new System.Drawing.Size(262, 13);
			this.Label_Message.TabIndex = 0;
			this.Label_Message.Text = "Please enter the address of the AGM to connect to:";
			// 
			// Label_IP
			// 
			this.Label_IP.AutoSize = true;
			this.Label_IP.Location = new System.Drawing.Point(12, 35);
			this.Label_IP.Name = "Label_IP";
			this.Label_IP.Size = new System.Drawing.Size(61, 13);
			this.Label_IP.TabIndex = 1;
			this.Label_IP.Text = "IP Address:";
			// 
			// TextBox_IP
			// 
			this.TextBox_IP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.TextBox_IP.Location = new System.Drawing.Point(80, 32);
			this.TextBox_IP.Name = "TextBox_IP";
			this.TextBox_IP.Size = new System.Drawing.Size(200, 20);
			this.TextBox_IP.TabIndex = 2;
			this.TextBox_IP.TextChanged += new System.EventHandler(this.TextBox_IP_TextChanged);
			// 
			// Label_Port
			// 
			this.Label_Port.AutoSize = true;
			this.Label_Port.Location = new System.Drawing.Point(12, 61);
			this.Label_Port.Name = "Label_Port";
			this.Label_Port.Size = new System.Drawing.Size(29, 13);
			this.Label_Port.TabIndex = 3;
			this.Label_Port.Text = "Port:";
			// 
			// NumericUpDown_Port
			// 
			this.NumericUpDown_Port.Location = new System.Drawing.Point(80, 58);
			this.NumericUpDown_Port.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
			this.NumericUpDown_Port.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.NumericUpDown_Port.Name = "NumericUpDown_Port";
			this.NumericUpDown_Port.Size = new System.Drawing.Size(80, 20);
			this.NumericUpDown_Port.TabIndex = 4;
			this.NumericUpDown_Port.Value = new decimal(new int[] { 8888, 0, 0, 0 });
			// 
			// Button_OK
			// 
			this.Button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Button_OK.Location = new System.Drawing.Point(124, 91);
			this.Button_OK.Name = "Button_OK";
			this.Button_OK.Size = new System.Drawing.Size(75, 23);
			this.Button_OK.SupportThemes = false;
			this.Button_OK.TabIndex = 5;
			this.Button_OK.Text = "&OK";
			// 
			// Button_Cancel
			// 
			this.Button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Button_Cancel.Location = new System.Drawing.Point(205, 91);
			this.Button_Cancel.Name = "Button_Cancel";
			this.Button_Cancel.Size = new System.Drawing.Size(75, 23);
			this.Button_Cancel.SupportThemes = false;
			this.Button_Cancel.TabIndex = 6;
			this.Button_Cancel.Text = "&Cancel";
			// 
			// Form_EnterIP
			// 
			this.AcceptButton = this.Button_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Button_Cancel;
			this.ClientSize = new System.Drawing.Size(292, 126);
			this.Controls.Add(this.NumericUpDown_Port);
			this.Controls.Add(this.Label_Port);
			this.Controls.Add(this.TextBox_IP);
			this.Controls.Add(this.Label_IP);
			this.Controls.Add(this.Button_Cancel);
			this.Controls.Add(this.Button_OK);
			this.Controls.Add(this.Label_Message);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(300, 160);
			this.Name = "Form_EnterIP";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Connect to a Network AGM";
			((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_Port)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		/// <summary>
		/// OK and Cancel close the form through their DialogResult values. Enter and Esc trigger
		/// them through AcceptButton and CancelButton.
		/// </summary>
		private System.Windows.Forms.Label Label_Message;
		private System.Windows.Forms.Label Label_IP;
		/// <summary>
		/// Read back through IP; its changes enable or disable OK.
		/// </summary>
		private System.Windows.Forms.TextBox TextBox_IP;
		private System.Windows.Forms.Label Label_Port;
		private System.Windows.Forms.NumericUpDown NumericUpDown_Port;
		private Infragistics.Win.Misc.UltraButton Button_OK;
		private Infragistics.Win.Misc.UltraButton Button_Cancel;
	}
}
