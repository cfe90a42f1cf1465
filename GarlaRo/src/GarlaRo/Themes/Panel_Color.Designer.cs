namespace GarlaRo.Themes
{
    partial class Panel_Color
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
            this.Label_PropertyName = new System.Windows.Forms.Label();
            this.ComboBox_Color = new ColorComboBox();
            this.SuspendLayout();
            // 
            // Label_PropertyName
            // 
            this.Label_PropertyName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.Label_PropertyName.AutoSize = true;
            this.Label_PropertyName.Location = new System.Drawing.Point(6, 6);
            this.Label_PropertyName.Name = "Label_PropertyName";
            this.Label_PropertyName.Size = new System.Drawing.Size(77, 13);
            this.Label_PropertyName.TabIndex = 0;
            this.Label_PropertyName.Text = "Property Name";
            // 
            // ComboBox_Color
            // 
            this.ComboBox_Color.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ComboBox_Color.Color = System.Drawing.Color.Black;
            this.ComboBox_Color.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ComboBox_Color.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBox_Color.FormattingEnabled = true;
            this.ComboBox_Color.Location = new System.Drawing.Point(149, 3);
            this.ComboBox_Color.Name = "ComboBox_Color";
            this.ComboBox_Color.Size = new System.Drawing.Size(217, 21);
            this.ComboBox_Color.TabIndex = 1;
            // 
            // Panel_Color
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ComboBox_Color);
            this.Controls.Add(this.Label_PropertyName);
            this.Name = "Panel_Color";
            this.Size = new System.Drawing.Size(369, 27);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label Label_PropertyName;
        private ColorComboBox ComboBox_Color;


    }
}
