namespace ArmadilloWizardLib.Dialogs
{
    partial class AGMBatchForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AGMBatchForm));
            this.Panel_Buttons = new System.Windows.Forms.Panel();
            this.Button_Next = new Infragistics.Win.Misc.UltraButton();
            this.Button_Cancel = new Infragistics.Win.Misc.UltraButton();
            this.Button_Prev = new Infragistics.Win.Misc.UltraButton();
            this.Button_Refresh = new Infragistics.Win.Misc.UltraButton();
            this.cmdMgr = new WelreRex.Commands.CommandManager();
            this.Panel_WizardPage = new System.Windows.Forms.Panel();
            this.Panel_Buttons.SuspendLayout();
            this.SuspendLayout();
            // 
            // Panel_Buttons
            // 
            this.Panel_Buttons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Panel_Buttons.BackColor = System.Drawing.Color.Transparent;
            this.Panel_Buttons.Controls.Add(this.Button_Next);
            this.Panel_Buttons.Controls.Add(this.Button_Cancel);
            this.Panel_Buttons.Controls.Add(this.Button_Prev);
            this.Panel_Buttons.Controls.Add(this.Button_Refresh);
            this.Panel_Buttons.Location = new System.Drawing.Point(0, 206);
            this.Panel_Buttons.Name = "Panel_Buttons";
            this.Panel_Buttons.Size = new System.Drawing.Size(474, 35);
            this.Panel_Buttons.TabIndex = 17;
            // 
            // Button_Next
            // 
            this.Button_Next.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_Next.Location = new System.Drawing.Point(386, 5);
            this.Button_Next.Name = "Button_Next";
            this.Button_Next.Size = new System.Drawing.Size(75, 23);
            this.Button_Next.SupportThemes = false;
            this.Button_Next.TabIndex = 14;
            this.Button_Next.Text = "&Next >";
            // 
            // Button_Cancel
            // 
            this.Button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Button_Cancel.Location = new System.Drawing.Point(304, 5);
            this.Button_Cancel.Name = "Button_Cancel";
            this.Button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.Button_Cancel.SupportThemes = false;
            this.Button_Cancel.TabIndex = 13;
            this.Button_Cancel.Text = "&Cancel";
            this.Button_Cancel.Click += new System.EventHandler(this.Button_Cancel_Click);
            // 
            // Button_Prev
            // 
            this.Button_Prev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_Prev.Location = new System.Drawing.Point(222, 5);
            this.Button_Prev.Name = "Button_Prev";
            this.Button_Prev.Size = new System.Drawing.Size(75, 23);
            this.Button_Prev.SupportThemes = false;
            this.Button_Prev.TabIndex = 12;
            this.Button_Prev.Text = "< &Prev";
            // 
            // Button_Refresh
            // 
            appearance1.Image = resources.GetObject("appearance1.Image");
            this.Button_Refresh.Appearance = appearance1;
            this.Button_Refresh.Location = new System.Drawing.Point(12, 5);
            this.Button_Refresh.Name = "Button_Refresh";
            this.Button_Refresh.Size = new System.Drawing.Size(75, 23);
            this.Button_Refresh.SupportThemes = false;
            this.Button_Refresh.TabIndex = 11;
            this.Button_Refresh.Text = "&Refresh";
            // 
            // Panel_WizardPage
            // 
            this.Panel_WizardPage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Panel_WizardPage.BackColor = System.Drawing.Color.Transparent;
            this.Panel_WizardPage.Location = new System.Drawing.Point(0, 0);
            this.Panel_WizardPage.Name = "Panel_WizardPage";
            this.Panel_WizardPage.Size = new System.Drawing.Size(474, 205);
            this.Panel_WizardPage.TabIndex = 18;
            // 
            // AGMBatchForm
            // 
            this.AcceptButton = this.Button_Next;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Button_Cancel;
            this.ClientSize = new System.Drawing.Size(474, 241);
            this.Controls.Add(this.Panel_WizardPage);
            this.Controls.Add(this.Panel_Buttons);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(482, 275);
            this.Name = "AGMBatchForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AGM Detection";
            this.Load += new System.EventHandler(this.AGMBatchForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AGMBatchForm_FormClosing);
            this.Resize += new System.EventHandler(this.AGMBatchForm_Resize);
            this.Panel_Buttons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel Panel_Buttons;
        private WelreRex.Commands.CommandManager cmdMgr;
        public System.Windows.Forms.Panel Panel_WizardPage;
        private Infragistics.Win.Misc.UltraButton Button_Refresh;
        private Infragistics.Win.Misc.UltraButton Button_Next;
        private Infragistics.Win.Misc.UltraButton Button_Cancel;
        private Infragistics.Win.Misc.UltraButton Button_Prev;
    }
}
