namespace ArmadilloWizardLib.Dialogs
{
  partial class Panel_AGMInfo
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.GroupBox_AGMInfo = new System.Windows.Forms.GroupBox();
      this.panel_Scroll = new System.Windows.Forms.Panel();
      this.tree_Info = new Infragistics.Win.UltraWinTree.UltraTree();
      this.Label_NumberOfPasses = new System.Windows.Forms.Label();
      this.label8 = new System.Windows.Forms.Label();
      this.BatteryState = new BatteryCharge();
      this.label16 = new System.Windows.Forms.Label();
      this.LedPanel_AGMState = new ArmadilloWizardLib.Dialogs.LEDPanel_AGMState();
      this.label9 = new System.Windows.Forms.Label();
      this.button_RefreshInfo = new System.Windows.Forms.Button();
      this.GroupBox_AGMInfo.SuspendLayout();
      this.panel_Scroll.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.tree_Info)).BeginInit();
      this.SuspendLayout();
      // 
      // GroupBox_AGMInfo
      // 
      this.GroupBox_AGMInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.GroupBox_AGMInfo.Controls.Add(this.panel_Scroll);
      this.GroupBox_AGMInfo.Location = new System.Drawing.Point(3, 3);
      this.GroupBox_AGMInfo.Name = "GroupBox_AGMInfo";
      this.GroupBox_AGMInfo.Size = new System.Drawing.Size(338, 376);
      this.GroupBox_AGMInfo.TabIndex = 5;
      this.GroupBox_AGMInfo.TabStop = false;
      this.GroupBox_AGMInfo.Text = "AGM Information";
      // 
      // panel_Scroll
      // 
      this.panel_Scroll.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.panel_Scroll.AutoScroll = true;
      this.panel_Scroll.Controls.Add(this.button_RefreshInfo);
      this.panel_Scroll.Controls.Add(this.tree_Info);
      this.panel_Scroll.Controls.Add(this.Label_NumberOfPasses);
      this.panel_Scroll.Controls.Add(this.label8);
      this.panel_Scroll.Controls.Add(this.BatteryState);
      this.panel_Scroll.Controls.Add(this.label16);
      this.panel_Scroll.Controls.Add(this.LedPanel_AGMState);
      this.panel_Scroll.Controls.Add(this.label9);
      this.panel_Scroll.Location = new System.Drawing.Point(6, 19);
      this.panel_Scroll.Name = "panel_Scroll";
      this.panel_Scroll.Size = new System.Drawing.Size(326, 351);
      this.panel_Scroll.TabIndex = 0;
      // 
      // tree_Info
      // 
      this.tree_Info.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tree_Info.Location = new System.Drawing.Point(2, 92);
      this.tree_Info.Name = "tree_Info";
      this.tree_Info.Size = new System.Drawing.Size(322, 257);
      this.tree_Info.TabIndex = 54;
      this.tree_Info.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.tree_Info_AfterSelect);
      // 
      // Label_NumberOfPasses
      // 
      this.Label_NumberOfPasses.AutoSize = true;
      this.Label_NumberOfPasses.Location = new System.Drawing.Point(103, 61);
      this.Label_NumberOfPasses.Name = "Label_NumberOfPasses";
      this.Label_NumberOfPasses.Size = new System.Drawing.Size(53, 13);
      this.Label_NumberOfPasses.TabIndex = 53;
      this.Label_NumberOfPasses.Text = "Unknown";
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(0, 61);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(96, 13);
      this.label8.TabIndex = 52;
      this.label8.Text = "Number of Passes:";
      // 
      // BatteryState
      // 
      this.BatteryState.BatteryColor = System.Drawing.Color.Gainsboro;
      this.BatteryState.ChargeThreshold_ExtremelyLow = 0.1;
      this.BatteryState.ChargeThreshold_FullyCharged = 0.9;
      this.BatteryState.ChargeThreshold_Low = 0.45;
      this.BatteryState.CurrentChargePercentage = 0;
      this.BatteryState.ExtremelyLowColor = System.Drawing.Color.Red;
      this.BatteryState.FullyChargedColor = System.Drawing.Color.Green;
      this.BatteryState.LineWidth = 1;
      this.BatteryState.Location = new System.Drawing.Point(104, 30);
      this.BatteryState.LowColor = System.Drawing.Color.Yellow;
      this.BatteryState.Name = "BatteryState";
      this.BatteryState.NormalColor = System.Drawing.Color.YellowGreen;
      this.BatteryState.Padding = new System.Windows.Forms.Padding(3);
      this.BatteryState.ShowPercentage = true;
      this.BatteryState.Size = new System.Drawing.Size(81, 24);
      this.BatteryState.TabIndex = 45;
      // 
      // label16
      // 
      this.label16.AutoSize = true;
      this.label16.Location = new System.Drawing.Point(0, 35);
      this.label16.Name = "label16";
      this.label16.Size = new System.Drawing.Size(43, 13);
      this.label16.TabIndex = 44;
      this.label16.Text = "Battery:";
      // 
      // LedPanel_AGMState
      // 
      this.LedPanel_AGMState.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.LedPanel_AGMState.Location = new System.Drawing.Point(41, 0);
      this.LedPanel_AGMState.MaximumSize = new System.Drawing.Size(0, 31);
      this.LedPanel_AGMState.MinimumSize = new System.Drawing.Size(225, 31);
      this.LedPanel_AGMState.Name = "LedPanel_AGMState";
      this.LedPanel_AGMState.PassCount = 0;
      this.LedPanel_AGMState.Size = new System.Drawing.Size(225, 31);
      this.LedPanel_AGMState.State = ArmadilloWizardLib.Dialogs.LEDPanel_AGMState.AGMState.Unknown;
      this.LedPanel_AGMState.TabIndex = 41;
      // 
      // label9
      // 
      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(0, 9);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(35, 13);
      this.label9.TabIndex = 40;
      this.label9.Text = "State:";
      // 
      // button_RefreshInfo
      // 
      this.button_RefreshInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.button_RefreshInfo.Location = new System.Drawing.Point(248, 56);
      this.button_RefreshInfo.Name = "button_RefreshInfo";
      this.button_RefreshInfo.Size = new System.Drawing.Size(75, 23);
      this.button_RefreshInfo.TabIndex = 55;
      this.button_RefreshInfo.Text = "Refresh";
      this.button_RefreshInfo.UseVisualStyleBackColor = true;
      this.button_RefreshInfo.Click += new System.EventHandler(this.button_RefreshInfo_Click);
      // 
      // Panel_AGMInfo
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.GroupBox_AGMInfo);
      this.Name = "Panel_AGMInfo";
      this.Size = new System.Drawing.Size(344, 382);
      this.GroupBox_AGMInfo.ResumeLayout(false);
      this.panel_Scroll.ResumeLayout(false);
      this.panel_Scroll.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.tree_Info)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.GroupBox GroupBox_AGMInfo;
    private System.Windows.Forms.Panel panel_Scroll;
    private BatteryCharge BatteryState;
    private System.Windows.Forms.Label label16;
    private LEDPanel_AGMState LedPanel_AGMState;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Label Label_NumberOfPasses;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Button button_RefreshInfo;
    private Infragistics.Win.UltraWinTree.UltraTree tree_Info;
  }
}
