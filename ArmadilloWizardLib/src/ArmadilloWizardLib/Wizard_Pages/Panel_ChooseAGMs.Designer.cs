namespace ArmadilloWizardLib.Wizard_Pages
{
    partial class Panel_ChooseAGMs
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Panel_ChooseAGMs));
            this.ContextMenu_DetectedAGMs = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ContextMenuItem_SelectAllAGMs = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenuItem_ClearAGMSelections = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenuItem_Line1 = new System.Windows.Forms.ToolStripSeparator();
            this.ContextMenuItem_ForgetAGMs = new System.Windows.Forms.ToolStripMenuItem();
            this.Label_SelectedAGMs = new System.Windows.Forms.Label();
            this.Panel_Detect = new System.Windows.Forms.Panel();
            this.textBox_PreFilter = new System.Windows.Forms.TextBox();
            this.Button_ChoosePort = new Infragistics.Win.Misc.UltraButton();
            this.CheckBox_FilterAGMs = new System.Windows.Forms.CheckBox();
            this.Label_Searching = new System.Windows.Forms.Label();
            this.Image_Refreshing = new System.Windows.Forms.PictureBox();
            this.Label_Selection3 = new System.Windows.Forms.Label();
            this.Checkbox_SelectAllAGMs = new System.Windows.Forms.CheckBox();
            this.Label_Selection2 = new System.Windows.Forms.Label();
            this.Label_Selection1 = new System.Windows.Forms.Label();
            this.ListBox_DetectedAGMs = new System.Windows.Forms.ListBox();
            this.Timer_AGMDetection = new System.Windows.Forms.Timer(this.components);
            this.ImageList_Timer_Air_Water = new System.Windows.Forms.ImageList(this.components);
            this.ImageList_Timer_Earth = new System.Windows.Forms.ImageList(this.components);
            this.ImageList_Timer_Fire = new System.Windows.Forms.ImageList(this.components);
            this.cmdMgr = new WelreRex.Commands.CommandManager();
            this.ContextMenu_DetectedAGMs.SuspendLayout();
            this.Panel_Detect.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Image_Refreshing)).BeginInit();
            this.SuspendLayout();
            // 
            // ContextMenu_DetectedAGMs
            // 
            this.ContextMenu_DetectedAGMs.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContextMenuItem_SelectAllAGMs,
            this.ContextMenuItem_ClearAGMSelections,
            this.ContextMenuItem_Line1,
            this.ContextMenuItem_ForgetAGMs});
            this.ContextMenu_DetectedAGMs.Name = "ContextMenu_DetectedAGMs";
            this.ContextMenu_DetectedAGMs.Size = new System.Drawing.Size(191, 76);
            // 
            // ContextMenuItem_SelectAllAGMs
            // 
            this.ContextMenuItem_SelectAllAGMs.Name = "ContextMenuItem_SelectAllAGMs";
            this.ContextMenuItem_SelectAllAGMs.Size = new System.Drawing.Size(190, 22);
            this.ContextMenuItem_SelectAllAGMs.Text = "Select All";
            // 
            // ContextMenuItem_ClearAGMSelections
            // 
            this.ContextMenuItem_ClearAGMSelections.Name = "ContextMenuItem_ClearAGMSelections";
            this.ContextMenuItem_ClearAGMSelections.Size = new System.Drawing.Size(190, 22);
            this.ContextMenuItem_ClearAGMSelections.Text = "Clear Selections";
            // 
            // ContextMenuItem_Line1
            // 
            this.ContextMenuItem_Line1.Name = "ContextMenuItem_Line1";
            this.ContextMenuItem_Line1.Size = new System.Drawing.Size(187, 6);
            // 
            // ContextMenuItem_ForgetAGMs
            // 
            this.ContextMenuItem_ForgetAGMs.Name = "ContextMenuItem_ForgetAGMs";
            this.ContextMenuItem_ForgetAGMs.Size = new System.Drawing.Size(190, 22);
            this.ContextMenuItem_ForgetAGMs.Text = "Forget Selected AGMs";
            // 
            // Label_SelectedAGMs
            // 
            this.Label_SelectedAGMs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Label_SelectedAGMs.AutoSize = true;
            this.Label_SelectedAGMs.Location = new System.Drawing.Point(335, 0);
            this.Label_SelectedAGMs.Name = "Label_SelectedAGMs";
            this.Label_SelectedAGMs.Size = new System.Drawing.Size(103, 13);
            this.Label_SelectedAGMs.TabIndex = 15;
            this.Label_SelectedAGMs.Text = "# AGMs Selected: 0";
            this.Label_SelectedAGMs.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // Panel_Detect
            // 
            this.Panel_Detect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Panel_Detect.Controls.Add(this.textBox_PreFilter);
            this.Panel_Detect.Controls.Add(this.Button_ChoosePort);
            this.Panel_Detect.Controls.Add(this.CheckBox_FilterAGMs);
            this.Panel_Detect.Controls.Add(this.Label_SelectedAGMs);
            this.Panel_Detect.Controls.Add(this.Label_Searching);
            this.Panel_Detect.Controls.Add(this.Image_Refreshing);
            this.Panel_Detect.Controls.Add(this.Label_Selection3);
            this.Panel_Detect.Controls.Add(this.Checkbox_SelectAllAGMs);
            this.Panel_Detect.Controls.Add(this.Label_Selection2);
            this.Panel_Detect.Controls.Add(this.Label_Selection1);
            this.Panel_Detect.Controls.Add(this.ListBox_DetectedAGMs);
            this.Panel_Detect.Location = new System.Drawing.Point(3, 3);
            this.Panel_Detect.Name = "Panel_Detect";
            this.Panel_Detect.Size = new System.Drawing.Size(451, 234);
            this.Panel_Detect.TabIndex = 12;
            // 
            // textBox_PreFilter
            // 
            this.textBox_PreFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_PreFilter.Location = new System.Drawing.Point(390, 205);
            this.textBox_PreFilter.Name = "textBox_PreFilter";
            this.textBox_PreFilter.Size = new System.Drawing.Size(48, 20);
            this.textBox_PreFilter.TabIndex = 18;
            this.textBox_PreFilter.Text = "AGM";
            this.textBox_PreFilter.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBox_PreFilter.TextChanged += new System.EventHandler(this.textBox_PreFilter_TextChanged);
            // 
            // Button_ChoosePort
            // 
            this.Button_ChoosePort.Location = new System.Drawing.Point(6, 147);
            this.Button_ChoosePort.Name = "Button_ChoosePort";
            this.Button_ChoosePort.Size = new System.Drawing.Size(121, 23);
            this.Button_ChoosePort.SupportThemes = false;
            this.Button_ChoosePort.TabIndex = 17;
            this.Button_ChoosePort.Text = "Choose Port";
            this.Button_ChoosePort.Visible = false;
            this.Button_ChoosePort.Click += new System.EventHandler(this.Button_ChoosePort_Click);
            // 
            // CheckBox_FilterAGMs
            // 
            this.CheckBox_FilterAGMs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CheckBox_FilterAGMs.AutoSize = true;
            this.CheckBox_FilterAGMs.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.CheckBox_FilterAGMs.Location = new System.Drawing.Point(199, 207);
            this.CheckBox_FilterAGMs.Name = "CheckBox_FilterAGMs";
            this.CheckBox_FilterAGMs.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CheckBox_FilterAGMs.Size = new System.Drawing.Size(194, 17);
            this.CheckBox_FilterAGMs.TabIndex = 16;
            this.CheckBox_FilterAGMs.Text = "Show Only Devices That Start With";
            this.CheckBox_FilterAGMs.UseVisualStyleBackColor = true;
            this.CheckBox_FilterAGMs.CheckedChanged += new System.EventHandler(this.CheckBox_FilterAGMs_CheckedChanged);
            // 
            // Label_Searching
            // 
            this.Label_Searching.BackColor = System.Drawing.Color.Transparent;
            this.Label_Searching.Location = new System.Drawing.Point(3, 47);
            this.Label_Searching.Name = "Label_Searching";
            this.Label_Searching.Size = new System.Drawing.Size(124, 28);
            this.Label_Searching.TabIndex = 14;
            this.Label_Searching.Text = "Searching...";
            this.Label_Searching.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Image_Refreshing
            // 
            this.Image_Refreshing.BackColor = System.Drawing.Color.Transparent;
            this.Image_Refreshing.Location = new System.Drawing.Point(40, 78);
            this.Image_Refreshing.Name = "Image_Refreshing";
            this.Image_Refreshing.Size = new System.Drawing.Size(48, 48);
            this.Image_Refreshing.TabIndex = 14;
            this.Image_Refreshing.TabStop = false;
            // 
            // Label_Selection3
            // 
            this.Label_Selection3.Location = new System.Drawing.Point(6, 68);
            this.Label_Selection3.Name = "Label_Selection3";
            this.Label_Selection3.Size = new System.Drawing.Size(121, 53);
            this.Label_Selection3.TabIndex = 13;
            this.Label_Selection3.Text = "HINT: 'Ctrl-click' to add or remove selected AGMs.";
            // 
            // Checkbox_SelectAllAGMs
            // 
            this.Checkbox_SelectAllAGMs.AutoSize = true;
            this.Checkbox_SelectAllAGMs.Location = new System.Drawing.Point(6, 124);
            this.Checkbox_SelectAllAGMs.Name = "Checkbox_SelectAllAGMs";
            this.Checkbox_SelectAllAGMs.Size = new System.Drawing.Size(70, 17);
            this.Checkbox_SelectAllAGMs.TabIndex = 9;
            this.Checkbox_SelectAllAGMs.Text = "Select All";
            this.Checkbox_SelectAllAGMs.UseVisualStyleBackColor = true;
            // 
            // Label_Selection2
            // 
            this.Label_Selection2.Location = new System.Drawing.Point(6, 13);
            this.Label_Selection2.Name = "Label_Selection2";
            this.Label_Selection2.Size = new System.Drawing.Size(121, 44);
            this.Label_Selection2.TabIndex = 12;
            this.Label_Selection2.Text = "Select which AGMs you'd like to set up, and click 'Next' to continue.";
            // 
            // Label_Selection1
            // 
            this.Label_Selection1.AutoSize = true;
            this.Label_Selection1.Location = new System.Drawing.Point(132, 0);
            this.Label_Selection1.Name = "Label_Selection1";
            this.Label_Selection1.Size = new System.Drawing.Size(132, 13);
            this.Label_Selection1.TabIndex = 11;
            this.Label_Selection1.Text = "Remembered AGM Boxes:";
            // 
            // ListBox_DetectedAGMs
            // 
            this.ListBox_DetectedAGMs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ListBox_DetectedAGMs.ContextMenuStrip = this.ContextMenu_DetectedAGMs;
            this.ListBox_DetectedAGMs.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ListBox_DetectedAGMs.FormattingEnabled = true;
            this.ListBox_DetectedAGMs.Location = new System.Drawing.Point(133, 13);
            this.ListBox_DetectedAGMs.Name = "ListBox_DetectedAGMs";
            this.ListBox_DetectedAGMs.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.ListBox_DetectedAGMs.Size = new System.Drawing.Size(305, 186);
            this.ListBox_DetectedAGMs.Sorted = true;
            this.ListBox_DetectedAGMs.TabIndex = 10;
            this.ListBox_DetectedAGMs.SelectedIndexChanged += new System.EventHandler(this.ListBox_DetectedAGMs_SelectedIndexChanged);
            // 
            // Timer_AGMDetection
            // 
            this.Timer_AGMDetection.Interval = 500;
            this.Timer_AGMDetection.Tag = "0";
            this.Timer_AGMDetection.Tick += new System.EventHandler(this.Timer_AGMDetection_Tick);
            // 
            // ImageList_Timer_Air_Water
            // 
            this.ImageList_Timer_Air_Water.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList_Timer_Air_Water.ImageStream")));
            this.ImageList_Timer_Air_Water.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageList_Timer_Air_Water.Images.SetKeyName(0, "Pie Timer Air n Water 01.png");
            this.ImageList_Timer_Air_Water.Images.SetKeyName(1, "Pie Timer Air n Water 02.png");
            this.ImageList_Timer_Air_Water.Images.SetKeyName(2, "Pie Timer Air n Water 03.png");
            this.ImageList_Timer_Air_Water.Images.SetKeyName(3, "Pie Timer Air n Water 04.png");
            this.ImageList_Timer_Air_Water.Images.SetKeyName(4, "Pie Timer Air n Water 05.png");
            this.ImageList_Timer_Air_Water.Images.SetKeyName(5, "Pie Timer Air n Water 06.png");
            this.ImageList_Timer_Air_Water.Images.SetKeyName(6, "Pie Timer Air n Water 07.png");
            this.ImageList_Timer_Air_Water.Images.SetKeyName(7, "Pie Timer Air n Water 08.png");
            // 
            // ImageList_Timer_Earth
            // 
            this.ImageList_Timer_Earth.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList_Timer_Earth.ImageStream")));
            this.ImageList_Timer_Earth.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageList_Timer_Earth.Images.SetKeyName(0, "Pie Timer 01.png");
            this.ImageList_Timer_Earth.Images.SetKeyName(1, "Pie Timer 02.png");
            this.ImageList_Timer_Earth.Images.SetKeyName(2, "Pie Timer 03.png");
            this.ImageList_Timer_Earth.Images.SetKeyName(3, "Pie Timer 04.png");
            this.ImageList_Timer_Earth.Images.SetKeyName(4, "Pie Timer 05.png");
            this.ImageList_Timer_Earth.Images.SetKeyName(5, "Pie Timer 06.png");
            this.ImageList_Timer_Earth.Images.SetKeyName(6, "Pie Timer 07.png");
            this.ImageList_Timer_Earth.Images.SetKeyName(7, "Pie Timer 08.png");
            // 
            // ImageList_Timer_Fire
            // 
            this.ImageList_Timer_Fire.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList_Timer_Fire.ImageStream")));
            this.ImageList_Timer_Fire.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageList_Timer_Fire.Images.SetKeyName(0, "Pie Timer Fire 01.png");
            this.ImageList_Timer_Fire.Images.SetKeyName(1, "Pie Timer Fire 02.png");
            this.ImageList_Timer_Fire.Images.SetKeyName(2, "Pie Timer Fire 03.png");
            this.ImageList_Timer_Fire.Images.SetKeyName(3, "Pie Timer Fire 04.png");
            this.ImageList_Timer_Fire.Images.SetKeyName(4, "Pie Timer Fire 05.png");
            this.ImageList_Timer_Fire.Images.SetKeyName(5, "Pie Timer Fire 06.png");
            this.ImageList_Timer_Fire.Images.SetKeyName(6, "Pie Timer Fire 07.png");
            this.ImageList_Timer_Fire.Images.SetKeyName(7, "Pie Timer Fire 08.png");
            // 
            // Panel_ChooseAGMs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Panel_Detect);
            this.Name = "Panel_ChooseAGMs";
            this.Size = new System.Drawing.Size(454, 240);
            this.ContextMenu_DetectedAGMs.ResumeLayout(false);
            this.Panel_Detect.ResumeLayout(false);
            this.Panel_Detect.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Image_Refreshing)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.ContextMenuStrip ContextMenu_DetectedAGMs;
        private System.Windows.Forms.ToolStripMenuItem ContextMenuItem_SelectAllAGMs;
        private System.Windows.Forms.ToolStripMenuItem ContextMenuItem_ClearAGMSelections;
        public System.Windows.Forms.Label Label_SelectedAGMs;
        public System.Windows.Forms.Panel Panel_Detect;
        public System.Windows.Forms.Label Label_Searching;
        public System.Windows.Forms.PictureBox Image_Refreshing;
        public System.Windows.Forms.Label Label_Selection3;
        public System.Windows.Forms.CheckBox Checkbox_SelectAllAGMs;
        public System.Windows.Forms.Label Label_Selection2;
        public System.Windows.Forms.Label Label_Selection1;
        public System.Windows.Forms.ListBox ListBox_DetectedAGMs;
        private System.Windows.Forms.Timer Timer_AGMDetection;
        public System.Windows.Forms.ImageList ImageList_Timer_Air_Water;
        public System.Windows.Forms.ImageList ImageList_Timer_Earth;
        private WelreRex.Commands.CommandManager cmdMgr;
        public System.Windows.Forms.ImageList ImageList_Timer_Fire;
        public System.Windows.Forms.CheckBox CheckBox_FilterAGMs;
        public Infragistics.Win.Misc.UltraButton Button_ChoosePort;
        private System.Windows.Forms.ToolStripSeparator ContextMenuItem_Line1;
        private System.Windows.Forms.ToolStripMenuItem ContextMenuItem_ForgetAGMs;
        public System.Windows.Forms.TextBox textBox_PreFilter;
    }
}
