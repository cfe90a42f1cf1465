/*
 * Presents three radio buttons for choosing the connection method and exposes the choice as a
 * CommunicationMethod. The CommMethod getter turns the checked button into an enum value, and its
 * setter turns an enum value back into checked states. The role setters only change what is
 * visible, and BluetoothEnabled greys out the Bluetooth button and shows a notice panel. The
 * constructor builds the controls first and then themes them, and ShowMessage may be called from
 * any thread.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarlaRo.Dialogs;

namespace ArmadilloWizardLib.Wizard_Pages
{
    /// <summary>
    /// Page where the user picks Bluetooth, USB or Remote as the connection method.
    /// </summary>
    public class Panel_CommunicationSelection : UserControl
    {
        /// <summary>
        /// Unknown stands for no button checked.
        /// </summary>
        public enum CommunicationMethod
        {
            Unknown,
            Bluetooth,
            USB,
            Remote
        }
        /// <summary>
        /// Has the same parameters as ShowMessage, so Invoke can call ShowMessage again on the UI
        /// thread with the same three arguments.
        /// </summary>
        protected delegate void Invoke_ShowMessage(string caption, string text, MessageForm.MessageFormType type);
        
        #region Properties
        /// <summary>
        /// The getter checks USB, then Bluetooth, then Remote, and returns the first one checked.
        /// </summary>
        public CommunicationMethod CommMethod
        {
            get
            {
                if (RadioButton_USB.Checked)
                {
                    return CommunicationMethod.USB;
                }
                else if (RadioButton_Bluetooth.Checked)
                {
                    return CommunicationMethod.Bluetooth;
                }
                else if (RadioButton_Remote.Checked)
                {
                    return CommunicationMethod.Remote;
                }
                // Reached when no button is checked, for example after CommMethod is set to
                // Unknown.
                return CommunicationMethod.Unknown;

            }
            set
            {
                // Unknown leaves all three false, so every button ends unchecked and the getter
                // returns Unknown.
                bool useBluetooth = false;
                bool useUSB = false;
                bool useRemote = false;
                // Any value that is not handled, Unknown included, falls to default and leaves
                // every flag false.
                switch (value)
                {
                    case CommunicationMethod.Bluetooth:
                        useBluetooth = true;
                        break;
                    case CommunicationMethod.USB:
                        useUSB = true;
                        break;
                    // RadioButton_Remote is hidden unless the user is a super user, so this can
                    // select a method the user cannot see.
                    case CommunicationMethod.Remote:
                        useRemote = true;
                        break;
                    default:
                        break;
                }
                // Each button is assigned explicitly because radio auto-check only unchecks
                // siblings when one becomes checked; it never clears all of them.
                RadioButton_Bluetooth.Checked = useBluetooth;
                RadioButton_USB.Checked = useUSB;
                RadioButton_Remote.Checked = useRemote;

            }
        }

        /// <summary>
        /// Authenticated users see the "Show AGM Messages" box.
        /// </summary>
        public bool IsAuthenticatedUser
        {
            set
            {
                // Only visibility changes here; hiding the box keeps whatever checked state it
                // had.
                CheckBox_ShowAGMMessages.Visible = value;
            }
        }

        public bool IsAuthenticatedSuperUser
        {
            set
            {
                // Hiding the button does not uncheck it, so CommMethod can still return Remote
                // after this is set to false.
                RadioButton_Remote.Visible = value;
            }
        }

        /// <summary>
        /// Does not uncheck RadioButton_Bluetooth, which is checked by default, so CommMethod stays
        /// Bluetooth until another method is set.
        /// </summary>
        public bool BluetoothEnabled
        {
            set
            {
                RadioButton_Bluetooth.Enabled = value;
                // The notice is shown exactly while Bluetooth is disabled. The designer starts it
                // hidden, which matches an enabled Bluetooth button.
                Panel_NoBluetoothMessage.Visible = !value;
            }
        }

        /// <summary>
        /// Reads the box even while it is hidden.
        /// </summary>
        public bool ShowAGMMessages
        {
            get
            {
                return CheckBox_ShowAGMMessages.Checked;
            }
        }

        #endregion //Properties

        /// <summary>
        /// Theming must follow InitializeComponent so it reaches the created controls.
        /// </summary>
        public Panel_CommunicationSelection()
        {
            InitializeComponent();
            _Initialize();
            _UpdateControlColors();
        }
        #region Supporting functions
        //Set control colors according to Renbedex color scheme.
        private void _UpdateControlColors()
        {
            // The group box is an Infragistics control, so both the Infragistics theming call and
            // the WinForms theming call are given this page.
            GarlaRo.Themes.Utility.SetupThemeForInfragisticsControls(this);
            GarlaRo.Themes.Utility.SetupThemeForWinformsControls(this);

        }

        private void _Initialize()
        {

        }

        #endregion //Supporting functions
        
        #region Event handlers

        /// <summary>
        /// Marshals to the UI thread, and Invoke blocks until the dialog call returns. The dialog
        /// is disposed right after Show returns.
        /// </summary>
        public void ShowMessage(string caption, string text, GarlaRo.Dialogs.MessageForm.MessageFormType type)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Invoke_ShowMessage(this.ShowMessage), caption, text, type);
            }
            else
            {
                MessageForm dlg = new MessageForm();
                dlg.Show(this, caption, text, type);
                dlg.Dispose();
            }
        }
        #endregion //Event handlers

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel Panel_JobsAvailable;
        /// <summary>
        /// An UltraGroupBox; its theming comes from the Infragistics call in _UpdateControlColors.
        /// </summary>
        private Infragistics.Win.Misc.UltraGroupBox GroupBox_ChooseCommMethod;
        private System.Windows.Forms.Label Label_NoBluetooth;
        private System.Windows.Forms.PictureBox Picture_InfoIcon;
        private System.Windows.Forms.RadioButton RadioButton_USB;
        private System.Windows.Forms.RadioButton RadioButton_Bluetooth;
        private System.Windows.Forms.RadioButton RadioButton_Remote;
        private System.Windows.Forms.Panel Panel_NoBluetoothMessage;
        private System.Windows.Forms.CheckBox CheckBox_ShowAGMMessages;

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent here never creates components, so it stays null and only the
            // base class disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the page's defaults before any property setter runs: Bluetooth checked, and both
        /// Remote and the messages box hidden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Panel_CommunicationSelection));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.Panel_JobsAvailable = new System.Windows.Forms.Panel();
            this.Panel_NoBluetoothMessage = new System.Windows.Forms.Panel();
            this.Label_NoBluetooth = new System.Windows.Forms.Label();
            this.Picture_InfoIcon = new System.Windows.Forms.PictureBox();
            this.GroupBox_ChooseCommMethod = new Infragistics.Win.Misc.UltraGroupBox();
            this.RadioButton_Remote = new System.Windows.Forms.RadioButton();
            this.CheckBox_ShowAGMMessages = new System.Windows.Forms.CheckBox();
            this.RadioButton_USB = new System.Windows.Forms.RadioButton();
            this.RadioButton_Bluetooth = new System.Windows.Forms.RadioButton();
            this.Panel_JobsAvailable.SuspendLayout();
            this.Panel_NoBluetoothMessage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Picture_InfoIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GroupBox_ChooseCommMethod)).BeginInit();
            this.GroupBox_ChooseCommMethod.SuspendLayout();
            this.SuspendLayout();
            // 
            // Panel_JobsAvailable
            // 
            this.Panel_JobsAvailable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Panel_JobsAvailable.Controls.Add(this.Panel_NoBluetoothMessage);
            this.Panel_JobsAvailable.Controls.Add(this.GroupBox_ChooseCommMethod);
            this.Panel_JobsAvailable.Location = new System.Drawing.Point(3, 3);
            this.Panel_JobsAvailable.Name = "Panel_JobsAvailable";
            this.Panel_JobsAvailable.Size = new System.Drawing.Size(484, 209);
            this.Panel_JobsAvailable.TabIndex = 18;
            // 
            // Panel_NoBluetoothMessage
            // 
            this.Panel_NoBluetoothMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Panel_NoBluetoothMessage.Controls.Add(this.Label_NoBluetooth);
            this.Panel_NoBluetoothMessage.Controls.Add(this.Picture_InfoIcon);
            this.Panel_NoBluetoothMessage.Location = new System.Drawing.Point(40, 119);
            this.Panel_NoBluetoothMessage.Name = "Panel_NoBluetoothMessage";
            this.Panel_NoBluetoothMessage.Size = new System.Drawing.Size(402, 79);
            this.Panel_NoBluetoothMessage.TabIndex = 4;
            this.Panel_NoBluetoothMessage.Visible = false;
            // 
            // Label_NoBluetooth
            // 
            this.Label_NoBluetooth.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Label_NoBluetooth.Location = new System.Drawing.Point(76, 18);
            this.Label_NoBluetooth.Name = "Label_NoBluetooth";
            this.Label_NoBluetooth.Size = new System.Drawing.Size(307, 48);
            this.Label_NoBluetooth.TabIndex = 4;
            this.Label_NoBluetooth.Text = "Bluetooth® is not detected on this machine. Please contact RenbeDex Inc. to obtain a Bluetooth® device for use with this program.";
            // 
            // Picture_InfoIcon
            // 
            this.Picture_InfoIcon.Image = ((System.Drawing.Image)(resources.GetObject("Picture_InfoIcon.Image")));
            this.Picture_InfoIcon.Location = new System.Drawing.Point(22, 18);
            this.Picture_InfoIcon.Name = "Picture_InfoIcon";
            this.Picture_InfoIcon.Size = new System.Drawing.Size(48, 48);
            this.Picture_InfoIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Picture_InfoIcon.TabIndex = 3;
            this.Picture_InfoIcon.TabStop = false;
            // 
            // GroupBox_ChooseCommMethod
            // 
            this.GroupBox_ChooseCommMethod.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.GroupBox_ChooseCommMethod.ContentPadding.Bottom = 5;
            this.GroupBox_ChooseCommMethod.ContentPadding.Left = 5;
            this.GroupBox_ChooseCommMethod.ContentPadding.Right = 5;
            this.GroupBox_ChooseCommMethod.ContentPadding.Top = 5;
            this.GroupBox_ChooseCommMethod.Controls.Add(this.RadioButton_Remote);
            this.GroupBox_ChooseCommMethod.Controls.Add(this.CheckBox_ShowAGMMessages);
            this.GroupBox_ChooseCommMethod.Controls.Add(this.RadioButton_USB);
            this.GroupBox_ChooseCommMethod.Controls.Add(this.RadioButton_Bluetooth);
            appearance1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.GroupBox_ChooseCommMethod.HeaderAppearance = appearance1;
            this.GroupBox_ChooseCommMethod.Location = new System.Drawing.Point(10, 10);
            this.GroupBox_ChooseCommMethod.MinimumSize = new System.Drawing.Size(0, 80);
            this.GroupBox_ChooseCommMethod.Name = "GroupBox_ChooseCommMethod";
            this.GroupBox_ChooseCommMethod.Size = new System.Drawing.Size(461, 103);
            this.GroupBox_ChooseCommMethod.SupportThemes = false;
            this.GroupBox_ChooseCommMethod.TabIndex = 1;
            this.GroupBox_ChooseCommMethod.Text = "Please choose your method of communication:";
            // 
            // RadioButton_Remote
            // 
            this.RadioButton_Remote.AutoSize = true;
            this.RadioButton_Remote.BackColor = System.Drawing.Color.Transparent;
            this.RadioButton_Remote.Location = new System.Drawing.Point(30, 70);
            this.RadioButton_Remote.Name = "RadioButton_Remote";
            this.RadioButton_Remote.Size = new System.Drawing.Size(62, 17);
            this.RadioButton_Remote.TabIndex = 7;
            this.RadioButton_Remote.TabStop = true;
            this.RadioButton_Remote.Text = "Remote";
            this.RadioButton_Remote.UseVisualStyleBackColor = false;
            this.RadioButton_Remote.Visible = false;
            // 
            // CheckBox_ShowAGMMessages
            // 
            this.CheckBox_ShowAGMMessages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CheckBox_ShowAGMMessages.AutoSize = true;
            this.CheckBox_ShowAGMMessages.Location = new System.Drawing.Point(282, 25);
            this.CheckBox_ShowAGMMessages.Name = "CheckBox_ShowAGMMessages";
            this.CheckBox_ShowAGMMessages.Size = new System.Drawing.Size(131, 17);
            this.CheckBox_ShowAGMMessages.TabIndex = 6;
            this.CheckBox_ShowAGMMessages.Text = "Show AGM Messages";
            this.CheckBox_ShowAGMMessages.UseVisualStyleBackColor = true;
            this.CheckBox_ShowAGMMessages.Visible = false;
            // 
            // RadioButton_USB
            // 
            this.RadioButton_USB.AutoSize = true;
            this.RadioButton_USB.BackColor = System.Drawing.Color.Transparent;
            this.RadioButton_USB.Location = new System.Drawing.Point(30, 47);
            this.RadioButton_USB.Name = "RadioButton_USB";
            this.RadioButton_USB.Size = new System.Drawing.Size(136, 17);
            this.RadioButton_USB.TabIndex = 1;
            this.RadioButton_USB.TabStop = true;
            this.RadioButton_USB.Text = "USB / Paired Bluetooth";
            this.RadioButton_USB.UseVisualStyleBackColor = false;
            // 
            // RadioButton_Bluetooth
            // 
            this.RadioButton_Bluetooth.AutoSize = true;
            this.RadioButton_Bluetooth.BackColor = System.Drawing.Color.Transparent;
            this.RadioButton_Bluetooth.Checked = true;
            this.RadioButton_Bluetooth.ForeColor = System.Drawing.SystemColors.ControlText;
            this.RadioButton_Bluetooth.Location = new System.Drawing.Point(30, 24);
            this.RadioButton_Bluetooth.Name = "RadioButton_Bluetooth";
            this.RadioButton_Bluetooth.Size = new System.Drawing.Size(78, 17);
            this.RadioButton_Bluetooth.TabIndex = 0;
            this.RadioButton_Bluetooth.TabStop = true;
            this.RadioButton_Bluetooth.Text = "Bluetooth®";
            this.RadioButton_Bluetooth.UseVisualStyleBackColor = false;
            // 
            // Panel_CommunicationSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Panel_JobsAvailable);
            this.Name = "Panel_CommunicationSelection";
            this.Size = new System.Drawing.Size(490, 215);
            this.Panel_JobsAvailable.ResumeLayout(false);
            this.Panel_NoBluetoothMessage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Picture_InfoIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GroupBox_ChooseCommMethod)).EndInit();
            this.GroupBox_ChooseCommMethod.ResumeLayout(false);
            this.GroupBox_ChooseCommMethod.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
