namespace ArmadilloWizardLib.Wizard_Pages {
  partial class Panel_AGMInfo_Summary : System.Windows.Forms.UserControl {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
      this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
      this.label1 = new System.Windows.Forms.Label();
      this.AGMsTabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
      this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
      this.ultraTabSharedControlsPage2 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
      this.label2 = new System.Windows.Forms.Label();
      this.ultraTabPageControl1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.AGMsTabControl)).BeginInit();
      this.AGMsTabControl.SuspendLayout();
      this.SuspendLayout();
      // 
      // ultraTabPageControl1
      // 
      this.ultraTabPageControl1.Controls.Add(this.label1);
      this.ultraTabPageControl1.Location = new System.Drawing.Point(2, 24);
      this.ultraTabPageControl1.Name = "ultraTabPageControl1";
      this.ultraTabPageControl1.Size = new System.Drawing.Size(404, 178);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(17, 18);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(234, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "AGM Info tabs are dynamically generated here...";
      // 
      // AGMsTabControl
      // 
      this.AGMsTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.AGMsTabControl.Controls.Add(this.ultraTabSharedControlsPage1);
      this.AGMsTabControl.Controls.Add(this.ultraTabSharedControlsPage2);
      this.AGMsTabControl.Controls.Add(this.ultraTabPageControl1);
      this.AGMsTabControl.HotTrack = true;
      this.AGMsTabControl.Location = new System.Drawing.Point(3, 30);
      this.AGMsTabControl.Name = "AGMsTabControl";
      this.AGMsTabControl.SharedControlsPage = this.ultraTabSharedControlsPage1;
      this.AGMsTabControl.Size = new System.Drawing.Size(408, 204);
      this.AGMsTabControl.SpaceBeforeTabs = new Infragistics.Win.DefaultableInteger(5);
      this.AGMsTabControl.SupportThemes = false;
      this.AGMsTabControl.TabIndex = 1;
      this.AGMsTabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowFixedWidth;
      ultraTab2.TabPage = this.ultraTabPageControl1;
      ultraTab2.Text = "tab1";
      this.AGMsTabControl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab2});
      // 
      // ultraTabSharedControlsPage1
      // 
      this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
      this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
      this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(404, 178);
      // 
      // ultraTabSharedControlsPage2
      // 
      this.ultraTabSharedControlsPage2.Location = new System.Drawing.Point(-10000, -10000);
      this.ultraTabSharedControlsPage2.Name = "ultraTabSharedControlsPage2";
      this.ultraTabSharedControlsPage2.Size = new System.Drawing.Size(454, 136);
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(6, 11);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(273, 13);
      this.label2.TabIndex = 2;
      this.label2.Text = "Click on each tab below to see the information gathered:";
      // 
      // Panel_AGMInfo_Summary
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.label2);
      this.Controls.Add(this.AGMsTabControl);
      this.Name = "Panel_AGMInfo_Summary";
      this.Size = new System.Drawing.Size(414, 237);
      this.ultraTabPageControl1.ResumeLayout(false);
      this.ultraTabPageControl1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.AGMsTabControl)).EndInit();
      this.AGMsTabControl.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private Infragistics.Win.UltraWinTabControl.UltraTabControl AGMsTabControl;
    private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
    private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage2;
    private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;

  }
}
