namespace ArmadilloAnalyzer.Wizard_Pages {
  partial class Panel_Setup_TimeOffset {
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

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.panel_TimeOffset = new ArmadilloWizardLib.Dialogs.Panel_TimeOffset();
      this.SuspendLayout();
      // 
      // panel_TimeOffset
      // 
      this.panel_TimeOffset.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.panel_TimeOffset.Location = new System.Drawing.Point(0, 3);
      this.panel_TimeOffset.MinimumSize = new System.Drawing.Size(330, 75);
      this.panel_TimeOffset.Name = "panel_TimeOffset";
      this.panel_TimeOffset.OffsetHours = 0;
      this.panel_TimeOffset.Size = new System.Drawing.Size(335, 77);
      this.panel_TimeOffset.TabIndex = 0;
      // 
      // Panel_Setup_TimeOffset
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.panel_TimeOffset);
      this.Name = "Panel_Setup_TimeOffset";
      this.Size = new System.Drawing.Size(338, 83);
      this.ResumeLayout(false);
    }

    #endregion

    private ArmadilloWizardLib.Dialogs.Panel_TimeOffset panel_TimeOffset;
  }
}
