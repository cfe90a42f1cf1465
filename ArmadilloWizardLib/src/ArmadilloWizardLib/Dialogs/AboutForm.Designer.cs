namespace ArmadilloWizardLib.Dialogs
{
    partial class AboutForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.Button_OK = new Infragistics.Win.Misc.UltraButton();
            this.Picture_Armadillo = new System.Windows.Forms.PictureBox();
            this.Label_SoftwareName = new System.Windows.Forms.Label();
            this.Label_Version = new System.Windows.Forms.Label();
            this.Label_OtherStuff = new System.Windows.Forms.Label();
            this.LinkLabel_Website = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.Picture_Armadillo)).BeginInit();
            this.SuspendLayout();
            // 
            // Button_OK
            // 
            this.Button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Button_OK.Location = new System.Drawing.Point(400, 146);
            this.Button_OK.Name = "Button_OK";
            this.Button_OK.Size = new System.Drawing.Size(75, 23);
            this.Button_OK.SupportThemes = false;
            this.Button_OK.TabIndex = 1;
            this.Button_OK.Text = "&OK";
            // 
            // Picture_Armadillo
            // 
            this.Picture_Armadillo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Picture_Armadillo.Image = global::ArmadilloWizardLib.Properties.Resources.Full_Armadillo_Semi_Transparent;
            this.Picture_Armadillo.InitialImage = ((System.Drawing.Image)(resources.GetObject("Picture_Armadillo.InitialImage")));
            this.Picture_Armadillo.Location = new System.Drawing.Point(264, 12);
            this.Picture_Armadillo.Name = "Picture_Armadillo";
            this.Picture_Armadillo.Size = new System.Drawing.Size(211, 119);
            this.Picture_Armadillo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.Picture_Armadillo.TabIndex = 2;
            this.Picture_Armadillo.TabStop = false;
            // 
            // Label_SoftwareName
            // 
            this.Label_SoftwareName.AutoSize = true;
            this.Label_SoftwareName.Location = new System.Drawing.Point(12, 12);
            this.Label_SoftwareName.Name = "Label_SoftwareName";
            this.Label_SoftwareName.Size = new System.Drawing.Size(102, 13);
            this.Label_SoftwareName.TabIndex = 3;
            this.Label_SoftwareName.Text = "Software App Name";
            // 
            // Label_Version
            // 
            this.Label_Version.AutoSize = true;
            this.Label_Version.Location = new System.Drawing.Point(12, 25);
            this.Label_Version.Name = "Label_Version";
            this.Label_Version.Size = new System.Drawing.Size(74, 13);
            this.Label_Version.TabIndex = 4;
            this.Label_Version.Text = "Version x.x.x.x";
            // 
            // Label_OtherStuff
            // 
            this.Label_OtherStuff.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Label_OtherStuff.Location = new System.Drawing.Point(12, 48);
            this.Label_OtherStuff.Name = "Label_OtherStuff";
            this.Label_OtherStuff.Size = new System.Drawing.Size(246, 87);
            this.Label_OtherStuff.TabIndex = 6;
            this.Label_OtherStuff.Text = resources.GetString("Label_OtherStuff.Text");
            // 
            // LinkLabel_Website
            // 
            this.LinkLabel_Website.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LinkLabel_Website.AutoSize = true;
            this.LinkLabel_Website.Location = new System.Drawing.Point(12, 146);
            this.LinkLabel_Website.Name = "LinkLabel_Website";
            this.LinkLabel_Website.Size = new System.Drawing.Size(133, 13);
            this.LinkLabel_Website.TabIndex = 7;
            this.LinkLabel_Website.TabStop = true;
            this.LinkLabel_Website.Text = "© 2010-2014 RenbeDex Inc.";
            this.LinkLabel_Website.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabel_Website_LinkClicked);
            // 
            // AboutForm
            // 
            this.AcceptButton = this.Button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Button_OK;
            this.ClientSize = new System.Drawing.Size(487, 181);
            this.Controls.Add(this.LinkLabel_Website);
            this.Controls.Add(this.Label_OtherStuff);
            this.Controls.Add(this.Label_Version);
            this.Controls.Add(this.Label_SoftwareName);
            this.Controls.Add(this.Picture_Armadillo);
            this.Controls.Add(this.Button_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About the Armadillo Analyzer";
            this.Shown += new System.EventHandler(this.AboutForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.Picture_Armadillo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Infragistics.Win.Misc.UltraButton Button_OK;
        private System.Windows.Forms.PictureBox Picture_Armadillo;
        private System.Windows.Forms.Label Label_SoftwareName;
        private System.Windows.Forms.Label Label_Version;
        private System.Windows.Forms.Label Label_OtherStuff;
        private System.Windows.Forms.LinkLabel LinkLabel_Website;
    }
}
