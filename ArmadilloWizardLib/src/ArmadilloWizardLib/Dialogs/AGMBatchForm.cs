/*
 * Hosts a wizard dialog that drives one of two controller kinds, AGMController or AGM2Controller,
 * through a CommandManager that binds the Next, Prev, Cancel and Refresh buttons to execute and
 * update handlers. Assigning WizardController or WizardController2 wires that controller's events
 * to the On... methods, which hop onto the UI thread to show, hide, enable or relabel buttons, and
 * then starts the wizard. Each command handler forwards to the first controller when it is set,
 * and to the second only while the first is null. Finishing relabels Next as "Done", so the next
 * click returns DialogResult.OK. Cancelling or closing the form cancels the active controller.
 */
using System;                                  // System library for classes and methods
using System.Drawing;                          // System.Drawing library classes and methods
using System.Windows.Forms;                    // System.Windows.Forms library for class and methods
using GarlaRo.Themes;
using IxreNia.WizardNavigation;        // Library for wizard navigation

using WelreRex.Logging;              // Message Log class library
using WelreRex.Commands;

using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.Misc;

using ArmadilloWizardLib.Wizard_Controllers;
using ArmadilloWizardLib.Commands;

namespace ArmadilloWizardLib.Dialogs
{
    public partial class AGMBatchForm : Form
    {
        public enum AGMBATCH_FORM_MODE
        {
            Batch_Setup,
            Batch_Reset,
            Batch_Download
        };

        /// <summary>
        /// The command handlers check this field first. When both controller fields are set, every
        /// Next, Prev, Cancel and Refresh goes here, and wizardController2 is reached only while
        /// this one is null.
        /// </summary>
        protected   AGMController                           wizardController        = null;
        protected   AGM2Controller                          wizardController2        = null;
        /// <summary>
        /// Written only under closingLock: it is set to false when the form loads and to true once
        /// it starts closing.
        /// </summary>
        protected   bool                                    closing                 = false;
        private     object                                  closingLock             = new object();
        protected   System.Media.SoundPlayer                mediaPlayer             = new System.Media.SoundPlayer();
        /// <summary>
        /// Theme source read by _UpdateControlColors for the form's back color.
        /// </summary>
        private     ApplicationThemeManager                 _themeManager = ThemeManagerFactory.GetApplicationThemeManager();

        /// <summary>
        /// Delegate types passed to Control.Invoke so that controller threads can run the UI
        /// updates below on the form's thread. Each matches the method it wraps; for example,
        /// Invoke_SetVisibleAndEnabled wraps the OnUpdate... methods.
        /// </summary>
        public delegate void Invoke_SetVisibleAndEnabled(bool visible, bool enabled);
        public delegate void Invoke_SetString(string s);
        public delegate void Invoke_SetButtonBool(Button btn, bool enabled);
        public delegate void Invoke_SetInfragisticsButtonBool(UltraButton btn, bool enabled);

        public AGMBatchForm()
        {
            // InitializeComponent must run first, because _Initialize registers the
            // designer-created buttons with the command manager and themes the controls.
            InitializeComponent();

            _Initialize();
        }

        private void _Initialize()
        {
            _InitializeCommandManager();
            Utility.SetupThemeForInfragisticsControls(this);
            Utility.SetupThemeForWinformsControls(this);
            _UpdateControlColors();
        }

        private void _InitializeCommandManager()
        {
            // Replaces the CommandManager that InitializeComponent created, so the commands below
            // live on this new instance.
            cmdMgr = new CommandManager();

            //
            // Register controls with the command manager
            //
            cmdMgr.RegisterCommandExecutor("Infragistics.Win.Misc.UltraButton", new InfragisticsUltraButtonCommandExecutor());

            // "Next" command
            cmdMgr.Commands.Add(new Command("Next", new Command.ExecuteHandler(NextHandler), new Command.UpdateHandler(UpdateNextHandler)));
            // Each command pairs an execute handler, run when its button is used, with an update
            // handler that sets the command's Enabled and Visible from the active controller. The
            // button is attached as an instance of the command, and it is driven through the
            // executor registered for the UltraButton type name.
            cmdMgr.Commands["Next"].CommandInstances.Add(Button_Next);


            // "Prev" command
            cmdMgr.Commands.Add(new Command("Prev", new Command.ExecuteHandler(PrevHandler), new Command.UpdateHandler(UpdatePrevHandler)));
            cmdMgr.Commands["Prev"].CommandInstances.Add(Button_Prev);

            // "Cancel" command
            cmdMgr.Commands.Add(new Command("Cancel", new Command.ExecuteHandler(CancelHandler), new Command.UpdateHandler(UpdateCancelHandler)));
            cmdMgr.Commands["Cancel"].CommandInstances.Add(Button_Cancel);

            // "Refresh" command
            cmdMgr.Commands.Add(new Command("RefreshAGMList", new Command.ExecuteHandler(RefreshHandler), new Command.UpdateHandler(UpdateRefreshHandler)));
            // The command is named RefreshAGMList rather than after the button, so lookups must
            // use that name.
            cmdMgr.Commands["RefreshAGMList"].CommandInstances.Add(Button_Refresh);
        }

        /// <summary>
        /// If the same controller is assigned again, the wizard restarts with Stop then Start and
        /// no events are rewired. If a different one is assigned, the old one is stopped and its
        /// events detached, then the new one is wired and started. Assigning null stops the old
        /// controller and starts nothing.
        /// </summary>
        private void _SetController(AGMController newController)
        {
            // Clears any earlier "Done" label before the restarted or new wizard takes over the
            // Next button.
            Button_Next.Text        = "Next >";

            if (wizardController != null && wizardController == newController) {
                wizardController.StopWizard();
                wizardController.StartWizard();
            }
            else {
                if (wizardController != null) {
                    wizardController.StopWizard();
                    // Handlers are detached with new delegate instances. Removal still works
                    // because delegates to the same method on the same target compare equal.
                    wizardController.WizardDone              -= new WizardNavigationController.WizardDoneHandler(WizardDone);
                    wizardController.UpdateNext              -= new WizardNavigationController.UpdateNextHandler(OnUpdateNext);
                    wizardController.UpdateNextText          -= new WizardNavigationController.UpdateStringHandler(OnUpdateNextText);
                    wizardController.UpdatePrev              -= new WizardNavigationController.UpdatePrevHandler(OnUpdatePrev);
                    wizardController.UpdateCancel            -= new WizardNavigationController.UpdateCancelHandler(OnUpdateCancel);
                    wizardController.UpdateRefresh           -= new WizardNavigationController.UpdateRefreshHandler(OnUpdateRefresh);
                }

                wizardController = newController;

                if (wizardController != null) {
                    // These subscriptions go through the WizardController property, which returns
                    // the field just assigned.
                    WizardController.UpdateNext              += new WizardNavigationController.UpdateNextHandler(OnUpdateNext);
                    wizardController.UpdateNextText          += new WizardNavigationController.UpdateStringHandler(OnUpdateNextText);
                    WizardController.UpdatePrev              += new WizardNavigationController.UpdatePrevHandler(OnUpdatePrev);
                    WizardController.UpdateCancel            += new WizardNavigationController.UpdateCancelHandler(OnUpdateCancel);
                    WizardController.UpdateRefresh           += new WizardNavigationController.UpdateRefreshHandler(OnUpdateRefresh);
                }

                // Theming is reapplied on every controller change, including a change to null.
                Utility.SetupThemeForInfragisticsControls(this);
                Utility.SetupThemeForWinformsControls(this);
                _UpdateControlColors();

                if (newController != null) {
                    // WizardDone is hooked just before StartWizard, so it is attached before the
                    // wizard runs. On the same-controller path it stays attached from the earlier
                    // assignment.
                    wizardController.WizardDone          += new WizardNavigationController.WizardDoneHandler(WizardDone);
                    wizardController.StartWizard();
                }
            }
        }

        /// <summary>
        /// Mirrors _SetController for the AGM2 controller, with two differences. RequestFormClose
        /// is wired so the controller can close the dialog. UpdateNextText is not subscribed, so
        /// for this controller the Next text changes only here and in WizardDone.
        /// </summary>
        private void _SetController2(AGM2Controller newController)
        {
            Button_Next.Text = "Next >";

            if (wizardController2 != null && wizardController2 == newController) {
                wizardController2.StopWizard();
                wizardController2.StartWizard();
            }
            else {
                if (wizardController2 != null) {
                    wizardController2.StopWizard();
                    wizardController2.WizardDone -= new WizardNavigationController.WizardDoneHandler(WizardDone);
                    wizardController2.RequestFormClose -= new WizardNavigationController.RequestEventHandler(OnRequestFormClose);
                    wizardController2.UpdateNext -= new WizardNavigationController.UpdateNextHandler(OnUpdateNext);
                    wizardController2.UpdatePrev -= new WizardNavigationController.UpdatePrevHandler(OnUpdatePrev);
                    wizardController2.UpdateCancel -= new WizardNavigationController.UpdateCancelHandler(OnUpdateCancel);
                    wizardController2.UpdateRefresh -= new WizardNavigationController.UpdateRefreshHandler(OnUpdateRefresh);
                }

                wizardController2 = newController;

                if (wizardController2 != null) {
                    WizardController2.UpdateNext += new WizardNavigationController.UpdateNextHandler(OnUpdateNext);
                    WizardController2.UpdatePrev += new WizardNavigationController.UpdatePrevHandler(OnUpdatePrev);
                    WizardController2.UpdateCancel += new WizardNavigationController.UpdateCancelHandler(OnUpdateCancel);
                    WizardController2.UpdateRefresh += new WizardNavigationController.UpdateRefreshHandler(OnUpdateRefresh);
                    // The AGM2 wizard asks for the dialog to close once its port is chosen.
                    WizardController2.RequestFormClose += new WizardNavigationController.RequestEventHandler(OnRequestFormClose);
                }

                Utility.SetupThemeForInfragisticsControls(this);
                Utility.SetupThemeForWinformsControls(this);
                _UpdateControlColors();

                if (newController != null) {
                    wizardController2.WizardDone += new WizardNavigationController.WizardDoneHandler(WizardDone);
                    wizardController2.StartWizard();
                }
            }
        }

        //
        //  WizardDone
        //
        public void WizardDone()
        {
            // Invoke is used even when already on the UI thread, where it runs the call directly.
            // It throws if the form has no window handle, for example after the dialog is gone,
            // and that failure is only logged.
            try {
                // Once Next reads "Done", UpdateNextHandler keeps it enabled and NextHandler turns
                // the click into DialogResult.OK.
                this.Invoke(new Invoke_SetString(UpdateNextButtonText), "Done");
                this.Invoke(new Invoke_SetInfragisticsButtonBool(SetButtonVisible), Button_Cancel, false);
                this.Invoke(new Invoke_SetInfragisticsButtonBool(SetButtonVisible), Button_Prev, false);
                this.Invoke(new Invoke_SetInfragisticsButtonBool(SetButtonVisible), Button_Refresh, false);
            } catch (Exception e) {
                ApplicationLogger.Instance.Log("WizardDone: Failed to invoke: " + e.Message, ApplicationLogger.Severity.Error);
            }
        }

        /// <summary>
        /// Only the first controller is asked to kill its threads. When only WizardController2 is
        /// set, this does nothing, and FormClosing's Cancel call is the only shutdown step.
        /// </summary>
        private void _KillAllWorkerThreads()
        {
            if (WizardController != null) {
                WizardController.KillThreads();
            }
        }

        private void _UpdateControlColors()
        {
            // Keeps the current back color when no theme is active.
            if (_themeManager.CurrentTheme != null) {
                this.BackColor = _themeManager.CurrentTheme.BackColor;
            }
            Utility.SetupThemeForInfragisticsControls(this);
        }

        public AGMController WizardController
        {
            get {
                return wizardController;
            }
            set {
                // Assigning the property is what rewires and starts the wizard.
                _SetController(value);
            }
        }

        public AGM2Controller WizardController2
        {
            get
            {
                return wizardController2;
            }
            set
            {
                _SetController2(value);
            }
        }

        /// <summary>
        /// Reached through Invoke_SetString from WizardDone. Call it directly only from the UI
        /// thread.
        /// </summary>
        public void UpdateNextButtonText(string s)
        {
            Button_Next.Text = s;
        }

        public void SetButtonEnabled(Button btn, bool enabled)
        {
            btn.Enabled = enabled;
        }

        public void SetButtonVisible(Button btn, bool visible)
        {
            btn.Visible = visible;
        }

        public void SetButtonEnabled(UltraButton btn, bool enabled)
        {
            btn.Enabled = enabled;
        }

        /// <summary>
        /// Chosen by WizardDone through the Invoke_SetInfragisticsButtonBool delegate, since the
        /// form's buttons are UltraButtons.
        /// </summary>
        public void SetButtonVisible(UltraButton btn, bool visible)
        {
            btn.Visible = visible;
        }

        //
        // Next
        //
        public void NextHandler(Command cmd)
        {
            // After the last pane, the "Done" click sets DialogResult.OK, which closes a form
            // shown with ShowDialog. Otherwise the click advances one pane.
            if (WizardController != null) {
                if (WizardController.IsWizardDone) {
                    DialogResult = DialogResult.OK;
                }
                else {
                    WizardController.NextPane();
                }
            }
            else if (WizardController2 != null)
            {
                if (WizardController2.IsWizardDone)
                {
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    WizardController2.NextPane();
                }
            }
        }

        public void UpdateNextHandler(Command cmd)
        {
            if (WizardController != null) {
                // Once the wizard is done, Next is forced on regardless of the controller's flags,
                // so the Done button can always close the dialog.
                if (WizardController.IsWizardDone) {
                    cmd.Enabled = true;
                    cmd.Visible = true;
                }
                else {
                    // Before the end, the controller's NextEnabled and NextVisible decide the
                    // button state.
                    cmd.Enabled = WizardController.NextEnabled;
                    cmd.Visible = WizardController.NextVisible;
                }
            }
            else if (WizardController2 != null)
            {
                if (WizardController2.IsWizardDone)
                {
                    cmd.Enabled = true;
                    cmd.Visible = true;
                }
                else
                {
                    cmd.Enabled = WizardController2.NextEnabled;
                    cmd.Visible = WizardController2.NextVisible;
                }
            }
        }

        protected void OnUpdateNext(bool visible, bool enabled)
        {
            // Controller events may arrive on worker threads. The method re-enters itself on the
            // UI thread through Invoke, which blocks the caller until the button is updated.
            if (this.InvokeRequired == true) {
                this.Invoke(new Invoke_SetVisibleAndEnabled(OnUpdateNext), visible, enabled);
                return;
            }

            Button_Next.Enabled = enabled;
            Button_Next.Visible = visible;
        }

        private void OnUpdateNextText(string s)
        {
            if (this.InvokeRequired == true) {
                this.Invoke(new Invoke_SetString(OnUpdateNextText), s);
                return;
            }

            Button_Next.Text    = s;
        }

        private void OnRequestFormClose(DialogResult res)
        {
            if (this.InvokeRequired == true) {
                // Unlike the other handlers, this uses BeginInvoke, which posts the close without
                // waiting, so the controller's thread is not held while the dialog closes.
                this.BeginInvoke(new WizardNavigationController.RequestEventHandler(OnRequestFormClose), res);
                return;
            }

            // Setting DialogResult on a modal form closes it with that result.
            DialogResult = res;
        }

        //
        // Prev
        //
        public void PrevHandler(Command cmd)
        {
            if (WizardController != null) {
                WizardController.PrevPane();
            }
            else if (WizardController2 != null) {
                WizardController2.PrevPane();
            }
        }

        public void UpdatePrevHandler(Command cmd)
        {
            if (WizardController != null) {
                cmd.Enabled = WizardController.PrevEnabled;
                cmd.Visible = WizardController.PrevVisible;
            }
            else if (WizardController2 != null)
            {
                cmd.Enabled = WizardController2.PrevEnabled;
                cmd.Visible = WizardController2.PrevVisible;
            }
        }

        protected void OnUpdatePrev(bool visible, bool enabled)
        {
            if (this.InvokeRequired == true) {
                this.Invoke(new Invoke_SetVisibleAndEnabled(OnUpdatePrev), visible, enabled);
                return;
            }

            Button_Prev.Enabled = enabled;
            Button_Prev.Visible = visible;
        }

        public void CancelHandler(Command cmd)
        {
            // The controller is cancelled before DialogResult closes the form. FormClosing then
            // calls Cancel on it once more.
            if (WizardController != null) {
                WizardController.Cancel();
            }
            else if (WizardController2 != null)
            {
                WizardController2.Cancel();
            }
            DialogResult = DialogResult.Cancel;
        }

        public void UpdateCancelHandler(Command cmd)
        {
            if (WizardController != null) {
                cmd.Enabled = WizardController.CancelEnabled;
                cmd.Visible = WizardController.CancelVisible;
            }
            else if (WizardController2 != null)
            {
                cmd.Enabled = WizardController2.CancelEnabled;
                cmd.Visible = WizardController2.CancelVisible;
            }
        }

        protected void OnUpdateCancel(bool visible, bool enabled)
        {
            if (this.InvokeRequired == true) {
                this.Invoke(new Invoke_SetVisibleAndEnabled(OnUpdateCancel), visible, enabled);
                return;
            }

            Button_Cancel.Enabled = enabled;
            Button_Cancel.Visible = visible;
        }

        //
        // Refresh
        //
        public void RefreshHandler(Command cmd)
        {
            if (WizardController != null) {
                WizardController.Refresh();
            }
            else if (WizardController2 != null)
            {
                WizardController2.Refresh();
            }
        }

        public void UpdateRefreshHandler(Command cmd)
        {
            if (WizardController != null) {
                cmd.Enabled = WizardController.RefreshEnabled;
                cmd.Visible = WizardController.RefreshVisible;
            }
            else if (WizardController2 != null)
            {
                cmd.Enabled = WizardController2.RefreshEnabled;
                cmd.Visible = WizardController2.RefreshVisible;
            }
        }

        protected void OnUpdateRefresh(bool visible, bool enabled)
        {
            if (this.InvokeRequired == true) {
                this.Invoke(new Invoke_SetVisibleAndEnabled(OnUpdateRefresh), visible, enabled);
                return;
            }

            Button_Refresh.Enabled = enabled;
            Button_Refresh.Visible = visible;
        }

        //
        //  AGMForm
        //

        private void AGMBatchForm_Load(object sender, EventArgs e)
        {
            // Resets the flag each time Load runs.
            lock (closingLock) {
                closing = false;
            }
        }

        private void AGMBatchForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            lock (closingLock) {
                closing = true;
            }

            // Runs on every close path (Done, Cancel, RequestFormClose or the window's close box),
            // and kills threads before cancelling the controller.
            _KillAllWorkerThreads();

            if (WizardController != null) {
                WizardController.Cancel();
            }
            else if (WizardController2 != null)
            {
                WizardController2.Cancel();
            }
        }

        private void AGMBatchForm_Resize(object sender, EventArgs e)
        {
            // This is Control.Refresh, not the controller's Refresh: it repaints the form and its
            // children synchronously on each resize.
            this.Refresh();
        }

        private void Button_Cancel_Click(object sender, EventArgs e)
        {
            // The designer also gives this button DialogResult.Cancel, and
            // _InitializeCommandManager binds it to the Cancel command. The explicit Close also
            // ends the form when it is not shown modally.
            DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
