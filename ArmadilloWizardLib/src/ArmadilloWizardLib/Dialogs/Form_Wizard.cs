/*
 * A Windows Forms dialog that hosts a wizard: a page panel sits above a row of Next, Prev, Cancel
 * and Refresh buttons. A command manager binds each button to a Command that pairs an execute
 * handler with an update handler. The update handlers copy enabled and visible state from the
 * assigned WizardNavigationController, and the execute handlers forward to it through NextPane,
 * PrevPane, Cancel and Refresh. Assigning WizardController moves the WizardDone and UpdateNextText
 * subscriptions to the new controller and starts it. Handlers for those events go through Invoke
 * so they can run from any thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using IxreNia.WizardNavigation;
using GarlaRo.Themes;
using WelreRex;

namespace ArmadilloWizardLib.Dialogs
{
    public class Form_Wizard : Form
    {
        #region ------------- delegates -------------

        //Required because Invoke takes a delegate instead of an actual method
        public delegate void Invoke_SetString(string s);
        public delegate void Invoke_SetButtonBool(System.Windows.Forms.Button btn, bool enabled);
        /// <summary>
        /// Matches the UltraButton overloads of SetButtonEnabled and SetButtonVisible, so passing
        /// it to Invoke picks those overloads rather than the plain Button ones.
        /// </summary>
        public delegate void Invoke_SetInfragisticsButtonBool(Infragistics.Win.Misc.UltraButton btn, bool enabled);
        /// <summary>
        /// Lets each OnUpdate method pass itself to Invoke when it is called off the UI thread.
        /// </summary>
        public delegate void Invoke_SetVisibleAndEnabled(bool visible, bool enabled);

        #endregion ------------- delegates -------------

        #region ------------ fields -----------


        /// <summary>
        /// A null controller means no wizard is attached; every handler checks for null and then
        /// does nothing.
        /// </summary>
        protected WizardNavigationController wizardController=null;
        /// <summary>
        /// Written under closingLock by the Load and FormClosing handlers.
        /// </summary>
        protected bool closing = false;
        private Object closingLock = new Object();
        protected System.Media.SoundPlayer mediaPlayer = new System.Media.SoundPlayer();
        /// <summary>
        /// Fetched once at construction; _UpdateControlColors reads its CurrentTheme each time the
        /// controller changes.
        /// </summary>
        private GarlaRo.Themes.ApplicationThemeManager _themeManager = ThemeManagerFactory.GetApplicationThemeManager();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel Panel_Buttons;
        /// <summary>
        /// InitializeComponent creates one instance, and _InitializeCommandManager then replaces it
        /// with a fresh one that holds the four commands.
        /// </summary>
        private WelreRex.Commands.CommandManager cmdMgr;
        /// <summary>
        /// Public so code outside the form can reach the area where wizard pages are shown.
        /// </summary>
        public System.Windows.Forms.Panel Panel_WizardPage;
        private Infragistics.Win.Misc.UltraButton Button_Refresh;
        private Infragistics.Win.Misc.UltraButton Button_Next;
        private Infragistics.Win.Misc.UltraButton Button_Cancel;
        private Infragistics.Win.Misc.UltraButton Button_Prev;
        #endregion ------------ fields -----------

        #region -------- constructors ---------

        public Form_Wizard()
        {
            // Must run first, because _Initialize registers the button fields as command instances
            // and those fields are only assigned here.
            InitializeComponent();
            _Initialize();
        }


        #endregion -------- constructors ---------

        #region ------------ methods -----------
        private void _Initialize()
        {
            _InitializeCommandManager();
            GarlaRo.Themes.Utility.SetupThemeForInfragisticsControls(this);
            GarlaRo.Themes.Utility.SetupThemeForWinformsControls(this);
            // Applies the theme's back colour and runs the Infragistics theme setup a second time.
            _UpdateControlColors();

        }

        private void _InitializeCommandManager()
        {
            cmdMgr = new WelreRex.Commands.CommandManager();
            // Registered under the full type name of UltraButton, the type of all four button
            // instances added below.
            cmdMgr.RegisterCommandExecutor("Infragistics.Win.Misc.UltraButton", new ArmadilloWizardLib.Commands.InfragisticsUltraButtonCommandExecutor());
            // Each command takes a name, an execute handler and an update handler; the name is the
            // key used on the next line to attach its button.
            cmdMgr.Commands.Add(
                new WelreRex.Commands.Command("Next", NextHandler, UpdateNextHandler));
            cmdMgr.Commands["Next"].CommandInstances.Add(Button_Next);

            cmdMgr.Commands.Add(
                new WelreRex.Commands.Command("Prev", PrevHandler, UpdatePrevHandler));
            cmdMgr.Commands["Prev"].CommandInstances.Add(Button_Prev);

            cmdMgr.Commands.Add(
                new WelreRex.Commands.Command("Cancel", CancelHandler, UpdateCancelHandler));
            cmdMgr.Commands["Cancel"].CommandInstances.Add(Button_Cancel);

            cmdMgr.Commands.Add(
                new WelreRex.Commands.Command("Refresh", RefreshHandler, UpdateRefreshHandler));
            cmdMgr.Commands["Refresh"].CommandInstances.Add(Button_Refresh);
        }


        /// <summary>
        /// Reassigning the same controller restarts it and leaves its event subscriptions alone, so
        /// handlers are never attached twice. A different controller is stopped and unhooked first;
        /// then the new one is themed, hooked and started. Passing null just detaches the current
        /// controller.
        /// </summary>
        private void _SetController(WizardNavigationController newController)
        {
            //if  this form has a wizard 
            Button_Next.Text = "Next >";

            if (wizardController!=null && wizardController==newController)
            {//if this is the same controller
                wizardController.StopWizard();                    
                wizardController.StartWizard();
            }
            else
            { //stop and remove the current wizard
                if (wizardController!=null)
                {
                    wizardController.StopWizard();
                    // Unhooked so that a replaced controller can no longer relabel or finish this
                    // form.
                    wizardController.WizardDone -= new WizardNavigationController.WizardDoneHandler(WizardDone);
                    wizardController.UpdateNextText -= new WizardNavigationController.UpdateStringHandler(ChangeNextText);
                }

                wizardController= newController;
                GarlaRo.Themes.Utility.SetupThemeForInfragisticsControls(this);
                GarlaRo.Themes.Utility.SetupThemeForWinformsControls(this);
                _UpdateControlColors();
                // With null, the form keeps no wizard and the command handlers become no-ops.
                if (newController!=null)
                {
                     wizardController.WizardDone+=new WizardNavigationController.WizardDoneHandler(WizardDone);
                     wizardController.UpdateNextText +=new WizardNavigationController.UpdateStringHandler(ChangeNextText);
                     wizardController.StartWizard();
                }

               
            }
        }


        /// <summary>
        /// Relabels Next as "Done" and hides Cancel, Prev and Refresh. Each call runs through
        /// Invoke and waits for the UI thread. If any call throws, for example because the form has
        /// no window handle, the error is logged and the remaining calls are skipped.
        /// </summary>
        public void WizardDone()
        {
            //Show "done" in the next button
            try
            {
                
                Invoke(new Form_Wizard.Invoke_SetString(
                    UpdateNextButtonText),new object[] {"Done"});

                    // The UltraButton delegate type selects the UltraButton overload of
                    // SetButtonVisible.
                    Invoke(new Form_Wizard.Invoke_SetInfragisticsButtonBool(
                    SetButtonVisible),new object[] {Button_Cancel,false});

                    Invoke(new Form_Wizard.Invoke_SetInfragisticsButtonBool(
                    SetButtonVisible),new object[] {Button_Prev,false});

                    Invoke(new Form_Wizard.Invoke_SetInfragisticsButtonBool(
                    SetButtonVisible),new object[] {Button_Refresh,false});
            }
            catch (Exception e)
            {                 
             WelreRex.Logging.ApplicationLogger.Instance.Log("WizardDone: Failed to invoke: ",e);   
            }  
        }


        /// <summary>
        /// Handles the controller's UpdateNextText event and sets the Next caption on the UI
        /// thread; failures are logged rather than thrown.
        /// </summary>
        private void ChangeNextText(string s)
        {
             try
            {
                        Invoke(new Form_Wizard.Invoke_SetString(
                            UpdateNextButtonText),new object[] {s});
            }
            catch (Exception ex)
            {
                 WelreRex.Logging.ApplicationLogger.Instance.Log("ChangeNextText: Failed to invoke: ",ex);   
            }  
        }
        
        /// <summary>
        /// When the theme has no current value, BackColor stays as it is.
        /// </summary>
        private void _UpdateControlColors()
        {
            if (_themeManager.CurrentTheme != null)
            {
                BackColor = _themeManager.CurrentTheme.BackColor;
            }
            GarlaRo.Themes.Utility.SetupThemeForInfragisticsControls(this);
        }
        #endregion ------------ methods -----------

        #region ------------ properties -----------
        /// <summary>
        /// Setting this does more than store the value: it restarts or swaps the wizard through
        /// _SetController.
        /// </summary>
        public WizardNavigationController WizardController
        {
            get { return wizardController; }
            set { _SetController(value); }
        }

        #endregion ------------ properties -----------

        #region ------------ event handlers -----------
        public void UpdateNextButtonText(string s)
        {
            Button_Next.Text = s; 
        }

        public void SetButtonEnabled(System.Windows.Forms.Button btn, bool enabled)
        {
            btn.Enabled = enabled;   
        }

        public void SetButtonVisible(System.Windows.Forms.Button btn, bool visible)
        {
            btn.Visible = visible;   
        }

        public void SetButtonEnabled(Infragistics.Win.Misc.UltraButton btn, bool enabled)
        {
            btn.Enabled = enabled;
        }

        public void SetButtonVisible(Infragistics.Win.Misc.UltraButton btn, bool visible)
        {
            btn.Visible = visible;
        }


        /// <summary>
        /// Once the wizard is done, the same button accepts the dialog. Setting DialogResult to OK
        /// closes a modal form; before that point, each press advances one pane.
        /// </summary>
        public void NextHandler(WelreRex.Commands.Command cmd)
        {
            //Check if this is the form that is handling the wizard...so that not all forms in the wizard
            //call nextPane()...cause they will all ask for it to change
            if (WizardController != null)
            {
                if (WizardController.IsWizardDone)
                {
                    this.DialogResult = DialogResult.OK;
                }
                else
                    WizardController.NextPane();
            }

        }

        /// <summary>
        /// When the wizard is done, Next is forced enabled and visible so "Done" can be clicked
        /// whatever NextEnabled reports. When there is no controller, cmd is left unchanged.
        /// </summary>
        public void UpdateNextHandler(WelreRex.Commands.Command cmd)
        {
            if (WizardController != null)
            {
                if (WizardController.IsWizardDone)
                {//over ride change to Done
                    cmd.Enabled = true;
                    cmd.Visible = true;
                }
                else
                {
                    cmd.Enabled = WizardController.NextEnabled;
                    cmd.Visible = WizardController.NextVisible;
                }
            }
        }

        /// <summary>
        /// When called off the UI thread, this re-invokes itself synchronously with the same
        /// arguments, and only the UI-thread branch touches the button. Note that the argument
        /// order is visible, then enabled.
        /// </summary>
        protected void OnUpdateNext(bool visible, bool enabled)
        {
            // If this is actually called from an alternate thread, invoke the proper code so we accurately update the UI.
            if (this.InvokeRequired)
            {
                this.Invoke(new Form_Wizard.Invoke_SetVisibleAndEnabled(OnUpdateNext), new object[] { visible, enabled});
            }
            else
            {
                Button_Next.Enabled = enabled;
                Button_Next.Visible = visible;
            }
        }


        public void PrevHandler(WelreRex.Commands.Command cmd)
        {
            if (WizardController != null)
                WizardController.PrevPane();
        }

        /// <summary>
        /// Mirrors the controller's Prev flags onto the command; it has no done-state override,
        /// unlike Next.
        /// </summary>
        public void UpdatePrevHandler(WelreRex.Commands.Command cmd)
        {
            if (WizardController != null)
            {
                cmd.Enabled = WizardController.PrevEnabled;
                cmd.Visible = WizardController.PrevVisible;
            }
        }

        /// <summary>
        /// Same thread-marshalling pattern as OnUpdateNext, applied to Button_Prev.
        /// </summary>
        protected void OnUpdatePrev(bool visible, bool enabled)
        {
            // If this is actually called from an alternate thread, invoke the proper code so we accurately update the UI.
            if (this.InvokeRequired)
            {
                this.Invoke(new Form_Wizard.Invoke_SetVisibleAndEnabled(OnUpdatePrev), new object[] { visible, enabled });
            }
            else
            {
                Button_Prev.Enabled = enabled;
                Button_Prev.Visible = visible;
            }
        }


        /// <summary>
        /// Cancels the controller first, then sets DialogResult, which closes a modal form. The
        /// closing then triggers FormClosing, which calls the controller's Cancel again.
        /// </summary>
        public void CancelHandler(WelreRex.Commands.Command cmd)
        {
            if (WizardController != null)
            {
                WizardController.Cancel();
            }

            this.DialogResult = DialogResult.Cancel;
        }

        public void UpdateCancelHandler(WelreRex.Commands.Command cmd)
        {
            if (WizardController != null)
            {
                cmd.Enabled = WizardController.CancelEnabled;
                cmd.Visible = WizardController.CancelVisible;
            }
        }

        /// <summary>
        /// Same thread-marshalling pattern as OnUpdateNext, applied to Button_Cancel.
        /// </summary>
        protected void OnUpdateCancel(bool visible, bool enabled)
        {
            // If this is actually called from an alternate thread, invoke the proper code so we accurately update the UI.
            if (this.InvokeRequired)
            {
                this.Invoke(new Form_Wizard.Invoke_SetVisibleAndEnabled(OnUpdateCancel), new object[] { visible, enabled });
            }
            else
            {
                Button_Cancel.Enabled = enabled;
                Button_Cancel.Visible = visible;
            }
        }

        public void RefreshHandler(WelreRex.Commands.Command cmd)
        {
            if (WizardController != null)
                WizardController.Refresh(); 
        }

        public void UpdateRefreshHandler(WelreRex.Commands.Command cmd)
        {
            if (WizardController != null)
            {
                cmd.Enabled = WizardController.RefreshEnabled;
                cmd.Visible = WizardController.RefreshVisible;
            }
        }

        /// <summary>
        /// Same thread-marshalling pattern as OnUpdateNext, applied to Button_Refresh.
        /// </summary>
        protected void OnUpdateRefresh(bool visible, bool enabled)
        {
            // If this is actually called from an alternate thread, invoke the proper code so we accurately update the UI.
            if (this.InvokeRequired)
            {
                this.Invoke(new Form_Wizard.Invoke_SetVisibleAndEnabled(OnUpdateRefresh), new object[] { visible, enabled });
            }
            else
            {
                Button_Refresh.Enabled = enabled;
                Button_Refresh.Visible = visible;
            }
        }


        private void Form_Wizard_Load(object sender, EventArgs e)
        {
            lock (closingLock)
            {
                closing = false;
            }
        }

        /// <summary>
        /// Cancels the controller on every kind of close, including the title-bar close button and
        /// Esc, not only through the Cancel command.
        /// </summary>
        private void Form_Wizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            lock (closingLock)
            {
                closing = true;
            }
            if (WizardController != null)
            {
                WizardController.Cancel();
            }
        }

        private void Form_Wizard_Resize(object sender, EventArgs e)
        {
            // Repaints the whole form after each resize.
            Refresh();
        }

        /// <summary>
        /// Wired directly in the designer, alongside the Cancel command. Close raises FormClosing,
        /// which cancels the controller.
        /// </summary>
        private void Button_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion ------------ event handlers -----------

        #region ------------ designer -----------

        protected override void Dispose(bool disposing)
        {
            // components is the designer container; the button and panel controls are disposed
            // through the base class as child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 484x205 page panel over a 35-pixel button strip at y 206, in a 484x241 client
        /// area with a minimum size of 500x275. Next is the AcceptButton, pressed by Enter, and
        /// Cancel is the CancelButton, pressed by Esc.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_Wizard));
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
            this.Panel_Buttons.Size = new System.Drawing.Size(484, 35);
            this.Panel_Buttons.TabIndex = 17;
            // 
            // Button_Next
            // 
            this.Button_Next.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_Next.Location = new System.Drawing.Point(396, 5);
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
            this.Button_Cancel.Location = new System.Drawing.Point(314, 5);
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
            this.Button_Prev.Location = new System.Drawing.Point(232, 5);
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
            this.Panel_WizardPage.Size = new System.Drawing.Size(484, 205);
            this.Panel_WizardPage.TabIndex = 18;
            // 
            // Form_Wizard
            // 
            this.AcceptButton = this.Button_Next;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Button_Cancel;
            this.ClientSize = new System.Drawing.Size(484, 241);
            this.Controls.Add(this.Panel_WizardPage);
            this.Controls.Add(this.Panel_Buttons);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 275);
            this.Name = "Form_Wizard";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Wizard Form";
            this.Load += new System.EventHandler(this.Form_Wizard_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_Wizard_FormClosing);
            this.Resize += new System.EventHandler(this.Form_Wizard_Resize);
            this.Panel_Buttons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion ------------ designer -----------

    }
}
