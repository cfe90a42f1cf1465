namespace ArmadilloWizardLib.Dialogs
{
	partial class LEDPanel_AGMState
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// The components container holds the timer and the tooltip, so disposing it stops the
			// animation timer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LEDPanel_AGMState));
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			this.State_Levelling = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
			this.State_Syncing = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
			this.State_Ready = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
			this.State_Monitoring = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
			this.State_Triggering = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
			this.Label_State = new Infragistics.Win.Misc.UltraLabel();
			this.animationTimer = new System.Windows.Forms.Timer(this.components);
			this.toolTip_LEDPanel = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// State_Levelling
			// 
			appearance1.Image = resources.GetObject("appearance1.Image");
			this.State_Levelling.Appearance = appearance1;
			this.State_Levelling.BorderShadowColor = System.Drawing.Color.Empty;
			this.State_Levelling.DefaultImage = global::ArmadilloWizardLib.Properties.Resources.bullet_ball_edge;
			this.State_Levelling.Location = new System.Drawing.Point(53, 3);
			this.State_Levelling.MaximumSize = new System.Drawing.Size(24, 24);
			this.State_Levelling.MinimumSize = new System.Drawing.Size(24, 24);
			this.State_Levelling.Name = "State_Levelling";
			this.State_Levelling.ScaleImage = Infragistics.Win.ScaleImage.Never;
			this.State_Levelling.Size = new System.Drawing.Size(24, 24);
			this.State_Levelling.SupportThemes = false;
			this.State_Levelling.TabIndex = 1;
			// 
			// State_Syncing
			// 
			appearance2.Image = resources.GetObject("appearance2.Image");
			this.State_Syncing.Appearance = appearance2;
			this.State_Syncing.BorderShadowColor = System.Drawing.Color.Empty;
			this.State_Syncing.DefaultImage = global::ArmadilloWizardLib.Properties.Resources.bullet_ball_edge;
			this.State_Syncing.Location = new System.Drawing.Point(3, 3);
			this.State_Syncing.MaximumSize = new System.Drawing.Size(24, 24);
			this.State_Syncing.MinimumSize = new System.Drawing.Size(24, 24);
			this.State_Syncing.Name = "State_Syncing";
			this.State_Syncing.ScaleImage = Infragistics.Win.ScaleImage.Never;
			this.State_Syncing.Size = new System.Drawing.Size(24, 24);
			this.State_Syncing.SupportThemes = false;
			this.State_Syncing.TabIndex = 0;
			// 
			// State_Ready
			// 
			appearance3.Image = resources.GetObject("appearance3.Image");
			this.State_Ready.Appearance = appearance3;
			this.State_Ready.BorderShadowColor = System.Drawing.Color.Empty;
			this.State_Ready.DefaultImage = global::ArmadilloWizardLib.Properties.Resources.bullet_ball_edge;
			this.State_Ready.Location = new System.Drawing.Point(28, 3);
			this.State_Ready.MaximumSize = new System.Drawing.Size(24, 24);
			this.State_Ready.MinimumSize = new System.Drawing.Size(24, 24);
			this.State_Ready.Name = "State_Ready";
			this.State_Ready.ScaleImage = Infragistics.Win.ScaleImage.Never;
			this.State_Ready.Size = new System.Drawing.Size(24, 24);
			this.State_Ready.SupportThemes = false;
			this.State_Ready.TabIndex = 2;
			// 
			// State_Monitoring
			// 
			appearance4.Image = resources.GetObject("appearance4.Image");
			this.State_Monitoring.Appearance = appearance4;
			this.State_Monitoring.BorderShadowColor = System.Drawing.Color.Empty;
			this.State_Monitoring.DefaultImage = global::ArmadilloWizardLib.Properties.Resources.bullet_ball_edge;
			this.State_Monitoring.Location = new System.Drawing.Point(78, 3);
			this.State_Monitoring.MaximumSize = new System.Drawing.Size(24, 24);
			this.State_Monitoring.MinimumSize = new System.Drawing.Size(24, 24);
			this.State_Monitoring.Name = "State_Monitoring";
			this.State_Monitoring.ScaleImage = Infragistics.Win.ScaleImage.Never;
			this.State_Monitoring.Size = new System.Drawing.Size(24, 24);
			this.State_Monitoring.SupportThemes = false;
			this.State_Monitoring.TabIndex = 3;
			// 
			// State_Triggering
			// 
			appearance5.Image = resources.GetObject("appearance5.Image");
			this.State_Triggering.Appearance = appearance5;
			this.State_Triggering.BorderShadowColor = System.Drawing.Color.Empty;
			this.State_Triggering.DefaultImage = global::ArmadilloWizardLib.Properties.Resources.bullet_ball_edge;
			this.State_Triggering.Location = new System.Drawing.Point(103, 3);
			this.State_Triggering.MaximumSize = new System.Drawing.Size(24, 24);
			this.State_Triggering.MinimumSize = new System.Drawing.Size(24, 24);
			this.State_Triggering.Name = "State_Triggering";
			this.State_Triggering.ScaleImage = Infragistics.Win.ScaleImage.Never;
			this.State_Triggering.Size = new System.Drawing.Size(24, 24);
			this.State_Triggering.SupportThemes = false;
			this.State_Triggering.TabIndex = 4;
			// 
			// Label_State
			// 
			this.Label_State.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			appearance6.TextHAlign = Infragistics.Win.HAlign.Right;
			appearance6.TextVAlign = Infragistics.Win.VAlign.Middle;
			this.Label_State.Appearance = appearance6;
			this.Label_State.Location = new System.Drawing.Point(136, 3);
			this.Label_State.Name = "Label_State";
			this.Label_State.Size = new System.Drawing.Size(86, 24);
			this.Label_State.TabIndex = 5;
			this.Label_State.Text = "              ";
			// 
			// animationTimer
			// 
			this.animationTimer.Tick += new System.EventHandler(this.animationTimer_Tick);
			// 
			// LEDPanel_AGMState
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Label_State);
			this.Controls.Add(this.State_Triggering);
			this.Controls.Add(this.State_Monitoring);
			this.Controls.Add(this.State_Ready);
			this.Controls.Add(this.State_Levelling);
			this.Controls.Add(this.State_Syncing);
			this.MaximumSize = new System.Drawing.Size(0, 31);
			this.MinimumSize = new System.Drawing.Size(225, 31);
			this.Name = "LEDPanel_AGMState";
			this.Size = new System.Drawing.Size(225, 31);
			this.ResumeLayout(false);

		}

		#endregion

		private Infragistics.Win.UltraWinEditors.UltraPictureBox State_Syncing;
		private Infragistics.Win.UltraWinEditors.UltraPictureBox State_Levelling;
		private Infragistics.Win.UltraWinEditors.UltraPictureBox State_Ready;
		private Infragistics.Win.UltraWinEditors.UltraPictureBox State_Monitoring;
		private Infragistics.Win.UltraWinEditors.UltraPictureBox State_Triggering;
		/// <summary>
		/// Text is always the current state's enum name, set by _ChangeStateUI.
		/// </summary>
		private Infragistics.Win.Misc.UltraLabel Label_State;
		/// <summary>
		/// Interval and Enabled are set only in code, per state, and never in the designer.
		/// </summary>
		private System.Windows.Forms.Timer animationTimer;
		private System.Windows.Forms.ToolTip toolTip_LEDPanel;
	}
}
