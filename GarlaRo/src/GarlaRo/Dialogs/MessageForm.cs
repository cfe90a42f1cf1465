/*
 * A message box form that shows a titled message beside an icon, either modally with OK, Yes/No or
 * Yes/No/Cancel buttons, or modelessly as a status window that can run an animated progress bar.
 * Most public entry points check InvokeRequired and re-invoke themselves on the form's thread
 * through a delegate of matching signature, so worker threads can call them. A display call sets
 * the icon with _UpdateIcon, then goes through a _Show method that calls _SetUpDialog for title,
 * position and message sizing before Show or ShowDialog. The Yes/No variants add buttons and
 * relabel Button_OK on this instance, and those changes stay for any later call on it. While a
 * status window is open, SetMessage and ShowProgress can update it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarlaRo.Dialogs
{
    public class MessageForm : Form
    {
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.Misc.UltraButton Button_OK;
        /// <summary>
        /// Hidden in the designer; nothing in this class shows it or reads its state.
        /// </summary>
        public Infragistics.Win.UltraWinEditors.UltraCheckEditor CheckBox_ShowAgain;
        /// <summary>
        /// Created under components, so Dispose releases it; it ticks every 300 ms while
        /// ShowProgress(true) is in effect.
        /// </summary>
        private System.Windows.Forms.Timer timer_Working;
        private System.Windows.Forms.Panel panel_Main;
        private Infragistics.Win.UltraWinProgressBar.UltraProgressBar progressBar_Working;
        private System.Windows.Forms.Panel panel_IconAndMessage;
        private System.Windows.Forms.Label Label_Message;
        private System.Windows.Forms.PictureBox Image_Icon;

        #region Invokes
        /// <summary>
        /// Each delegate here matches the signature of the method that passes itself to Invoke, so
        /// the call can be replayed on the UI thread with the same arguments boxed in an object
        /// array.
        /// </summary>
        private delegate void Invoke_Setup(Control owner, String title, String message);

        private delegate DialogResult Invoke_ShowModal(Control owner, String title, String message);

        private delegate void Invoke_ShowNoModal(Control owner, String title, String message);

        private delegate void Invoke_ShowStatus(Control owner, String title, String message, bool isModal);

        private delegate void Invoke_String(String s);

        private delegate void Invoke_Bool(bool b);

        private delegate void Invoke_ShowNoModalType(Control owner, String title, String message, MessageFormType type);

        private delegate void Invoke_ShowStatusType(Control owner, String title, String message, MessageFormType type, bool isModal);
        #endregion

        /// <summary>
        /// Public delegate with the same signature as ShowMsg and Show.
        /// </summary>
        public delegate DialogResult ShowInvoke(Control owner, String title, String message, MessageFormType type);

        /// <summary>
        /// Error, Warning and Info each choose an icon; OK matches no case in _UpdateIcon or
        /// SetIcon, so the icon already shown stays.
        /// </summary>
        public enum MessageFormType
        {
            Error,
            Warning,
            Info,
            OK
        }

        public MessageForm()
        {
            InitializeComponent();
            // Themes are applied only after InitializeComponent, because the theme helpers need
            // the controls to exist.
            GarlaRo.Themes.Utility.SetupThemeForInfragisticsControls(this);
            GarlaRo.Themes.Utility.SetupThemeForWinformsControls(this);
        }

        #region shows the form

        /// <summary>
        /// Shared setup for every display path; it runs on the form's thread before the form is
        /// shown.
        /// </summary>
        private void _SetUpDialog(Control owner, String title, String message)
        {
            if(InvokeRequired)
            {
                Invoke(new Invoke_Setup(_SetUpDialog), new Object[] { owner, title, message });
                return;
            }

            // With no owner there is no parent to center on, so the designer's CenterParent gives
            // way to CenterScreen; with an owner, CenterParent stays.
            if (owner == null)
            {
                StartPosition = FormStartPosition.CenterScreen;
            }

            Text = title;

            SetMessage(message);
        }

        /// <summary>
        /// Marshals twice if needed: first to this form's thread, then, if the owner belongs to
        /// another thread, to the owner's thread, so ShowDialog(owner) runs on the owner's message
        /// loop. The call blocks until the dialog closes and returns the DialogResult of the button
        /// used.
        /// </summary>
        private DialogResult _ShowModal(Control owner, String title, String message)
        {
            if(InvokeRequired)
            {
                return (DialogResult)Invoke(new Invoke_ShowModal(_ShowModal), new Object[] { owner, title, message });
            }
            if (owner != null)
            {
                if (owner.InvokeRequired)
                {
                    return (DialogResult)owner.Invoke(new Invoke_ShowModal(_ShowModal), new Object[] { owner, title, message });
                }
            }

            _SetUpDialog(owner, title, message);
            return ShowDialog(owner);
        }

        private void _ShowNoModal(Control owner, String title, String message)
        {
            if(InvokeRequired)
            {
                Invoke(new Invoke_ShowNoModal(_ShowNoModal), new Object[] { owner, title, message });
                return;
            }

            _SetUpDialog(owner, title, message);
            Show(owner);
        }

        /// <summary>
        /// Status mode hides the OK button and shows a wait cursor. In the modal branch the
        /// ShowDialog result is discarded and the call blocks until the form is closed, for example
        /// by code that holds a reference to it.
        /// </summary>
        private void _ShowStatus(Control owner, String title, String message, bool isModal)
        {
            if (InvokeRequired)
            {
                Invoke(new Invoke_ShowStatus(_ShowStatus), new Object[] { owner, title, message, isModal });
                return;
            }

            _SetUpDialog(owner, title, message);
            Button_OK.Visible = false;
            Cursor = Cursors.WaitCursor;

            if(!isModal)
            {
                Show(owner);
            }
            else
            {
                ShowDialog(owner);
            }
        }

        /// <summary>
        /// Resets the bar to 0 and switches its visibility and the timer together, so the bar never
        /// animates while hidden. The OK button is shown only when progress is off, which also
        /// makes OK visible again after _ShowStatus hid it.
        /// </summary>
        public void ShowProgress(bool b)
        {
            if (InvokeRequired)
            {
                Invoke(new Invoke_Bool(ShowProgress), new Object[] { b });
                return;
            }


            progressBar_Working.Value = 0;
            progressBar_Working.Visible = b;
            timer_Working.Enabled = b;

            if (b)
            {
                Cursor = Cursors.WaitCursor;
            }
            else
            {
                Cursor = Cursors.Default;
            }
            Button_OK.Visible = !b;
        }
        /// <summary>
        /// With 300 ms ticks adding 8 each, the value goes 0, 8, … 96; the thirteenth tick brings
        /// it to 100 or more, and the next tick starts it again from 0.
        /// </summary>
        private void timer_Working_Tick(object sender, EventArgs e)
        {
            if(InvokeRequired)
            {
                Invoke(new EventHandler(timer_Working_Tick), new Object[] { sender, e });
                return;
            }
            // A full bar starts again from 0, so the busy indicator keeps moving.
            if (progressBar_Working.Value >= 100)
            {
                progressBar_Working.Value = 0;
            }
            progressBar_Working.IncrementValue(8);
            progressBar_Working.Refresh();
            Refresh();
            // Pumps pending window messages, so the repaint shows up even while the UI thread is
            // busy between ticks.
            Application.DoEvents();
        }

        /// <summary>
        /// Marshals the whole call at once. Show has no check of its own, but its icon and display
        /// steps each marshal separately.
        /// </summary>
        public DialogResult ShowMsg(Control owner, String title, String message, MessageFormType type)
        {
            if (InvokeRequired)
            {
                return (DialogResult)Invoke(new ShowInvoke(ShowMsg), new Object[] { owner, title, message, type });
            }
            else
            {
                return Show(owner, title, message, type);
            }
        }
        /// <summary>
        /// Always modal; the returned value comes from the button that closed the dialog.
        /// </summary>
        public DialogResult Show(Control owner, String title, String message, MessageFormType type)
        {
            _UpdateIcon(type);
            return _ShowModal(owner, title, message);
        }

        public void ShowNoModal(Control owner, String title, String message, MessageFormType type)
        {
            if (InvokeRequired)
            {
                Invoke(new Invoke_ShowNoModalType(ShowNoModal), new Object[] { owner, title, message, type });
                return;
            }
            _UpdateIcon(type);

            _ShowNoModal(owner, title, message);
            // Refresh forces a paint, since a modeless form may not get one before the caller
            // returns to other work.
            Refresh();
        }

        public void ShowStatus(Control owner, String title, String message, MessageFormType type, bool isModal)
        {
            if (InvokeRequired)
            {
                Invoke(new Invoke_ShowStatusType(ShowStatus), new Object[] { owner, title, message, type, isModal });
                return;
            }
            _UpdateIcon(type);
            _ShowStatus(owner, title, message, isModal);
            Refresh();
        }

        #endregion

        #region show yes/no dialog
        /// <summary>
        /// Adds a Yes button to the left of Button_OK and turns Button_OK into No. The Location set
        /// first is replaced by the Left and Top that follow: with the designer's Left 287, margin
        /// 3 and width 75, Yes lands at 287 − 3 − 75 = 209, on the same row.
        /// </summary>
        private DialogResult _ShowYesNo(Control owner, String title, String message)
        {
            if(InvokeRequired)
            {
                return (DialogResult)Invoke(new Invoke_ShowModal(_ShowYesNo), new Object[] { owner, title, message });
            }

            Infragistics.Win.Misc.UltraButton newBtn = new Infragistics.Win.Misc.UltraButton();
            newBtn.Parent = this;
            newBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            newBtn.Width = Button_OK.Width;
            newBtn.Height = Button_OK.Height;
            newBtn.Margin = Button_OK.Margin;
            newBtn.DialogResult = DialogResult.Yes;
            newBtn.Location = new Point(266,287 - 196);
            newBtn.Name = "Button_Yes";
            newBtn.SupportThemes = false;
            newBtn.Text = "Yes";

            newBtn.Left = this.Button_OK.Left - this.Button_OK.Margin.Left - newBtn.Width;
            newBtn.Top = this.Button_OK.Top;

            this.Button_OK.Text = "No";
            this.Button_OK.DialogResult = DialogResult.No;
            // Tab order puts Yes before No.
            newBtn.TabIndex = 1;

            Button_OK.TabIndex = 2;

            newBtn.Focus();

            // The theme runs again because these buttons are created after the constructor applied
            // it.
            GarlaRo.Themes.Utility.SetupThemeForInfragisticsControls(this);
            return _ShowModal(owner, title, message);
        }
        #endregion
        /// <summary>
        /// Same layout as _ShowYesNo with one more button: Cancel goes where Yes would be (209 with
        /// the designer values), and Yes moves one more step left, 209 − 3 − 75 = 131. Button_OK
        /// again becomes No, so the row reads Yes, Cancel, No, and tab order follows that row.
        /// </summary>
        private DialogResult _ShowYesNoCancel(Control owner, String title, String message)
        {
            if (InvokeRequired)
            {
                return (DialogResult)Invoke(new Invoke_ShowModal(_ShowYesNoCancel), new Object[] { owner, title, message });
            }

            Infragistics.Win.Misc.UltraButton cancelBtn = new Infragistics.Win.Misc.UltraButton();
            cancelBtn.Parent = this;
            cancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelBtn.Width = Button_OK.Width;
            cancelBtn.Height = Button_OK.Height;
            cancelBtn.Margin = Button_OK.Margin;
            cancelBtn.DialogResult = DialogResult.Cancel;
            cancelBtn.Location = new Point(266, 287 - 196);
            cancelBtn.Name = "Button_Cancel";
            cancelBtn.SupportThemes = false;
            cancelBtn.Text = "Cancel";

            cancelBtn.Left = this.Button_OK.Left - this.Button_OK.Margin.Left - cancelBtn.Width;
            cancelBtn.Top = this.Button_OK.Top;
            
            Infragistics.Win.Misc.UltraButton yesBtn = new Infragistics.Win.Misc.UltraButton();
            yesBtn.Parent = this;
            yesBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            yesBtn.Width = Button_OK.Width;
            yesBtn.Height = Button_OK.Height;
            yesBtn.Margin = Button_OK.Margin;
            yesBtn.DialogResult = DialogResult.Yes;
            yesBtn.Location = new Point(266, 287 - 196);
            yesBtn.Name = "Button_Yes";
            yesBtn.SupportThemes = false;
            yesBtn.Text = "Yes";

            yesBtn.Left = cancelBtn.Left - cancelBtn.Margin.Left - yesBtn.Width;
            yesBtn.Top = cancelBtn.Top;


            this.Button_OK.Text = "No";
            this.Button_OK.DialogResult = DialogResult.No;

            yesBtn.TabIndex = 1;
            cancelBtn.TabIndex = 2;
            Button_OK.TabIndex = 3;

            yesBtn.Focus();

            GarlaRo.Themes.Utility.SetupThemeForInfragisticsControls(this);
            return _ShowModal(owner, title, message);
        }
        #region show yes/no


        /// <summary>
        /// Each call adds a new Yes button to this instance, so the form is not reset between
        /// calls.
        /// </summary>
        public DialogResult ShowYesNo(Control owner, String title, String message, MessageFormType type)
        {
            _UpdateIcon(type);
            return _ShowYesNo(owner, title, message);
        }
        #endregion
        public DialogResult ShowYesNoCancel(Control owner, String title, String message, MessageFormType type)
        {
            _UpdateIcon(type);
            return _ShowYesNoCancel(owner, title, message);
        }
        /// <summary>
        /// Button_OK also carries a DialogResult, so in a modal dialog it already ends the dialog;
        /// the explicit Close also closes a modeless form.
        /// </summary>
        private void Button_OK_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Logs the new text at debug level, then sizes the label to it. The label takes the rest
        /// of panel_Main's width (347 − 63 = 284 with the designer values), and its height is the
        /// word-wrapped measured height, but never less than 64, so a short one-line message still
        /// gets a 64-pixel-high label. AutoSize then lets the form grow or shrink to fit.
        /// </summary>
        public void SetMessage(String newMsg)
        {
            if (this.InvokeRequired)
            {
                Invoke(new Invoke_String(SetMessage), new Object[] { newMsg });
                return;
            }
            WelreRex.Logging.ApplicationLogger.Instance.Log("Changing status message: [" + newMsg + "]", WelreRex.Logging.ApplicationLogger.Severity.Debug);
            Label_Message.Text = newMsg;

            Label_Message.AutoSize = false;
            Label_Message.Width = panel_Main.Width - Label_Message.Left;

            int width = Label_Message.Width;
            //Make Form Fit.
            int height = Math.Max(64, TextRenderer.MeasureText(newMsg, Control.DefaultFont, new Size(width, 0),
            TextFormatFlags.WordBreak|TextFormatFlags.TextBoxControl).Height);

            Label_Message.Height = height;

            AutoSize = true;
            Refresh();

        }

        #region SetIcon
        /// <summary>
        /// Sets the picture from the project resources for the given type, on the form's thread.
        /// </summary>
        private void _UpdateIcon(MessageFormType type)
        {
            if (this.InvokeRequired)
            {
                Invoke(new Invoke_MessageFormType(_UpdateIcon), new Object[] { type });
                return;
            }
            switch (type)
            {
                case MessageFormType.Error:
                    Image_Icon.Image = Properties.Resources.Error;
                    break;
                case MessageFormType.Warning:
                    Image_Icon.Image = Properties.Resources.Warning;
                    break;
                case MessageFormType.Info:
                    Image_Icon.Image = Properties.Resources.Info;
                    break;
            }
        }

        protected delegate void Invoke_MessageFormType(MessageFormType type);

        /// <summary>
        /// Same mapping as _UpdateIcon; when called from another thread it hands the call to
        /// _UpdateIcon rather than to itself.
        /// </summary>
        public void SetIcon(MessageFormType type)
        {
            if (this.InvokeRequired)
            {
                Invoke(new Invoke_MessageFormType(_UpdateIcon), new Object[] { type });
                return;
            }
            switch (type)
            {
                case MessageFormType.Error:
                    Image_Icon.Image = Properties.Resources.Error;
                    break;
                case MessageFormType.Warning:
                    Image_Icon.Image = Properties.Resources.Warning;
                    break;
                case MessageFormType.Info:
                    Image_Icon.Image = Properties.Resources.Info;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// components owns timer_Working, so disposing it stops and releases the timer; the other
        /// controls go with the form's own disposal.
        /// </summary>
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
        /// The progress bar starts hidden with value 75, but ShowProgress sets it to 0 before it is
        /// first shown. Button_OK is the AcceptButton, so Enter triggers it whatever label it
        /// carries.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance fillAppearance = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageForm));
            this.Button_OK = new Infragistics.Win.Misc.UltraButton();
            this.CheckBox_ShowAgain = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.timer_Working = new System.Windows.Forms.Timer(this.components);
            this.panel_Main = new System.Windows.Forms.Panel();
            this.panel_IconAndMessage = new System.Windows.Forms.Panel();
            this.Label_Message = new System.Windows.Forms.Label();
            this.Image_Icon = new System.Windows.Forms.PictureBox();
            this.progressBar_Working = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
            this.panel_Main.SuspendLayout();
            this.panel_IconAndMessage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Image_Icon)).BeginInit();
            this.SuspendLayout();
            // 
            // Button_OK
            // 
            this.Button_OK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.Button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Button_OK.Location = new System.Drawing.Point(287, 101);
            this.Button_OK.Margin = new System.Windows.Forms.Padding(3, 3, 3, 12);
            this.Button_OK.Name = "Button_OK";
            this.Button_OK.Size = new System.Drawing.Size(75, 23);
            this.Button_OK.SupportThemes = false;
            this.Button_OK.TabIndex = 13;
            this.Button_OK.Text = "&OK";
            this.Button_OK.Click += new System.EventHandler(this.Button_OK_Click);
            // 
            // CheckBox_ShowAgain
            // 
            this.CheckBox_ShowAgain.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.CheckBox_ShowAgain.Location = new System.Drawing.Point(15, 101);
            this.CheckBox_ShowAgain.Name = "CheckBox_ShowAgain";
            this.CheckBox_ShowAgain.Size = new System.Drawing.Size(184, 20);
            this.CheckBox_ShowAgain.TabIndex = 14;
            this.CheckBox_ShowAgain.Text = "Do not show this message again";
            this.CheckBox_ShowAgain.Visible = false;
            // 
            // timer_Working
            // 
            this.timer_Working.Interval = 300;
            this.timer_Working.Tick += new System.EventHandler(this.timer_Working_Tick);
            // 
            // panel_Main
            // 
            this.panel_Main.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panel_Main.AutoSize = true;
            this.panel_Main.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_Main.Controls.Add(this.progressBar_Working);
            this.panel_Main.Controls.Add(this.panel_IconAndMessage);
            this.panel_Main.Location = new System.Drawing.Point(15, 15);
            this.panel_Main.Name = "panel_Main";
            this.panel_Main.Size = new System.Drawing.Size(347, 80);
            this.panel_Main.TabIndex = 15;
            // 
            // panel_IconAndMessage
            // 
            this.panel_IconAndMessage.AutoSize = true;
            this.panel_IconAndMessage.Controls.Add(this.Label_Message);
            this.panel_IconAndMessage.Controls.Add(this.Image_Icon);
            this.panel_IconAndMessage.Location = new System.Drawing.Point(0, 0);
            this.panel_IconAndMessage.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panel_IconAndMessage.Name = "panel_IconAndMessage";
            this.panel_IconAndMessage.Size = new System.Drawing.Size(347, 51);
            this.panel_IconAndMessage.TabIndex = 19;
            // 
            // Label_Message
            // 
            this.Label_Message.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.Label_Message.Location = new System.Drawing.Point(63, 1);
            this.Label_Message.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.Label_Message.Name = "Label_Message";
            this.Label_Message.Size = new System.Drawing.Size(283, 47);
            this.Label_Message.TabIndex = 19;
            this.Label_Message.Text = "Message";
            // 
            // Image_Icon
            // 
            this.Image_Icon.InitialImage = null;
            this.Image_Icon.Location = new System.Drawing.Point(0, 0);
            this.Image_Icon.Margin = new System.Windows.Forms.Padding(0);
            this.Image_Icon.Name = "Image_Icon";
            this.Image_Icon.Size = new System.Drawing.Size(48, 48);
            this.Image_Icon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Image_Icon.TabIndex = 18;
            this.Image_Icon.TabStop = false;
            // 
            // progressBar_Working
            // 
            this.progressBar_Working.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            fillAppearance.BackColor = System.Drawing.SystemColors.ActiveCaption;
            fillAppearance.BackColor2 = System.Drawing.Color.White;
            fillAppearance.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            this.progressBar_Working.FillAppearance = fillAppearance;
            this.progressBar_Working.Location = new System.Drawing.Point(67, 54);
            this.progressBar_Working.Name = "progressBar_Working";
            this.progressBar_Working.Size = new System.Drawing.Size(280, 23);
            this.progressBar_Working.Step = 1;
            this.progressBar_Working.SupportThemes = false;
            this.progressBar_Working.TabIndex = 20;
            this.progressBar_Working.Text = "[Formatted]";
            this.progressBar_Working.TextVisible = false;
            this.progressBar_Working.Value = 75;
            this.progressBar_Working.Visible = false;
            // 
            // MessageForm
            // 
            this.AcceptButton = this.Button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(377, 136);
            this.Controls.Add(this.panel_Main);
            this.Controls.Add(this.CheckBox_ShowAgain);
            this.Controls.Add(this.Button_OK);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(385, 160);
            this.Name = "MessageForm";
            // The bottom padding holds the button row, so a form that sizes itself to panel_Main keeps the buttons below it.
            this.Padding = new System.Windows.Forms.Padding(12, 12, 12, 41);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Title";
            this.panel_Main.ResumeLayout(false);
            this.panel_Main.PerformLayout();
            this.panel_IconAndMessage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Image_Icon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
