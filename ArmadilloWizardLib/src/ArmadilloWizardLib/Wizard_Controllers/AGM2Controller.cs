using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IxreNia.WizardNavigation;
using ArmadilloWizardLib.Wizard_Pages;
using ArmadilloWizardLib.Comm;

namespace ArmadilloWizardLib.Wizard_Controllers
{
    /// <summary>
    /// Class used to hold the AGM2 List of AGM2 devices to select from
    /// </summary>
    public class AGM2Controller : WizardNavigationController, IDisposable
    {
        #region members and properties
        protected System.Media.SoundPlayer _mediaPlayer;

        private bool _initialDetection = true;

        protected Panel_ChooseAGM2s pane_ChooseAGMs = new Panel_ChooseAGM2s();

        private Size _messageMonitoringFormSize;
        private Point _messageMonitoringFormLoc;
        private Panel_CommunicationSelection.CommunicationMethod _lastSelectedCommSetting;

        protected AGM2Manager _agmManager;

        public List<AGM2Info> AGMList = new List<AGM2Info>();

        protected bool _isAuthenticatedUser;
        protected bool _isAuthenticatedSuperUser;

        /// <summary>
        /// Every thread launched through StartThread is recorded here so StopThreads can wait on it
        /// or abort it; the list is emptied after each stop.
        /// </summary>
        protected List<System.Threading.Thread> _threads = new List<System.Threading.Thread>();
        /// <summary>
        /// Set to true by StopThreads and not reset anywhere in this class.
        /// </summary>
        protected bool _stopThreads;

        /// <summary>
        /// The wait budget Cleanup passes to StopThreads; it is a mutable static field, so changing
        /// it affects every instance.
        /// </summary>
        public static int DEFAULT_TIMEOUT_STOP_THREADS = 3000; // 3000 msec = 3 seconds
        #endregion

        #region initialization

        /// <summary>
        /// The settings are stored as given, and the communication method goes through the
        /// CommMethod setter so the choice is available before the wizard starts.
        /// </summary>
        public AGM2Controller(Control parent, System.Media.SoundPlayer soundPlayer, Size messageMonitoringFormSize, Point messageMonitoringFormLoc, Panel_CommunicationSelection.CommunicationMethod lastSelectedCommSetting)
            : base(parent)
        {
            _mediaPlayer = soundPlayer;
            _messageMonitoringFormSize = messageMonitoringFormSize;
            _messageMonitoringFormLoc = messageMonitoringFormLoc;

            this.CommMethod = lastSelectedCommSetting;
        }
        #endregion

        #region events

        public void Dispose()
        {
            // Dispose and Cleanup lead to the same thread shutdown, so calling both is harmless:
            // the second StopThreads finds an empty list and returns after one 50 ms sleep.
            this.Cleanup();
        }

        public Size MessageMonitoringFormSize
        {
            get { return _messageMonitoringFormSize; }
        }

        public Point MessageMonitoringFormLoc
        {
            get { return _messageMonitoringFormLoc; }
        }

        public Panel_CommunicationSelection.CommunicationMethod CommMethod
        {
            get { return _lastSelectedCommSetting; }
            set
            {
                _lastSelectedCommSetting = value;
            }
        }

        public AGM2Manager AGMManager
        {
            get { return this._agmManager; }
        }

        public bool IsAuthenticatedUser
        {
            set
            {
                _isAuthenticatedUser = value;
            }
        }

        public bool IsAuthenticatedSuperUser
        {
            set
            {
                _isAuthenticatedSuperUser = value;
            }
        }

        protected override void _SetupController()
        {
            base._AddPane(pane_ChooseAGMs);
        }

        protected override void _UpdateUI()
        {
            base._UpdateUI();
        }

        #endregion

        public override void Cleanup()
        {
            // Threads are stopped before base cleanup so no worker still runs while the base
            // controller is being torn down.
            StopThreads(AGM2Controller.DEFAULT_TIMEOUT_STOP_THREADS);
            base.Cleanup();
        }

        #region base class overrides

        public override void StartWizard()
        {
            base.StartWizard();

            // A new manager is created on every start and replaces any earlier one, so
            // SelectedAGMs starts empty each time; NextPane depends on this call having run,
            // because _agmManager is null before it.
            _SetAGMManager(new AGM2COMManager());

            // The chooser is the only pane added in _SetupController, so the wizard opens on it
            // with going back disabled and going forward enabled.
            this.currentPane = this.pane_ChooseAGMs;
            UpdatePrevState(false, false);
            UpdateNextState(true, true);
        }

        public override void StopWizard()
        {
            base.StopWizard();
        }

        public override void NextPane()
        {
            if (this.currentPane == this.pane_ChooseAGMs)
            {
                // Without a port there is nothing to add, so the wizard stays open.
                if (pane_ChooseAGMs.SelectedPort == null)
                    return;

                // The entry is added to the manager before the form closes with OK, so the caller
                // reads it from AGMManager.SelectedAGMs.
                AGM2SerialPortInfo agm = new AGM2SerialPortInfo(pane_ChooseAGMs.SelectedPort);
                agm.AGMName = "AGM2";
                // No duplicate check is made, so choosing Next again after the same port is picked
                // would add a second entry.
                this._agmManager.SelectedAGMs.Add(agm);

                // wizard is done
                WizardIsDone();

                // close this window
                RequestCloseControllerForm(DialogResult.OK);
            }
            else
                base.NextPane();
        }

        public override void PrevPane()
        {
            base.PrevPane();
        }

        public override void Refresh()
        {
            // Only the chooser pane can be refreshed; on any other pane this call does nothing.
            if (this.currentPane == this.pane_ChooseAGMs)
            {
                pane_ChooseAGMs.RefreshPorts();
            }
        }

        public override void Cancel()
        {
            base.Cancel();
        }

        #endregion

        /// <summary>
        /// Attaches the _agmManager events
        /// 
        ///  Do not modify
        /// </summary>
        /// <param name="mgr"></param>
        protected void _AttachEvents(AGM2Manager mgr)
        {
        }

        /// <summary>
        /// Detaches the _agmManager events
        /// 
        /// Do not modify.
        /// </summary>
        /// <param name="mgr">The MGR.</param>
        protected void _DetachEvents(AGM2Manager mgr)
        {
        }

        /// <summary>
        /// Sets the AGM manager.
        /// 
        /// Do not modify.
        /// </summary>
        /// <param name="agmMgr">The AGM MGR.</param>
        protected void _SetAGMManager(AGM2Manager agmMgr)
        {
            // On the first call there is no previous manager, so detaching is skipped; later calls
            // unhook the old manager before the field is overwritten.
            if (this._agmManager != null)
            {
                _DetachEvents(this._agmManager);
            }

            this._agmManager = agmMgr;

            // set up events for AGM2 discovery
            _AttachEvents(this._agmManager);
        }

        /// <summary>
        /// The wait is measured by counting 50 ms sleeps rather than by a clock, so the real time
        /// can run longer than the budget.
        /// </summary>
        protected void StopThreads(int timeoutBeforAbort)
        {
            _stopThreads = true;
            int timeout = 0;
            bool bAllDone = false;

            // Each pass checks whether any tracked thread is still alive and then sleeps 50 ms,
            // even on the pass that finds them all finished, so a stop always takes at least 50
            // ms.
            while (!bAllDone)
            {
                bAllDone = true;
                foreach (System.Threading.Thread thread in _threads)
                {
                    if (thread.IsAlive)
                    {
                        bAllDone = false;
                        break;
                    }
                }

                System.Threading.Thread.Sleep(50);
                timeout += 50;

                // With the default 3000 ms the abort happens after the 61st sleep, when the count
                // reaches 3050, because the test is strictly greater than.
                if (timeout > timeoutBeforAbort)
                {
                    foreach (System.Threading.Thread thread in _threads)
                    {
                        // Every tracked thread gets Abort once the budget is used up, whether or
                        // not it has already finished.
                        thread.Abort();
                    }
                    
                    break;
                }
            }

            // The list is cleared after both a normal finish and an abort, so later StopThreads
            // calls do not see these threads again.
            _threads.Clear();
        }

        protected void StartThread(System.Threading.Thread thread)
        {
            // The thread is recorded before it starts, so StopThreads can see it from the moment
            // it begins running, even if it ends quickly.
            _threads.Add(thread);
            thread.Start();
        }

        protected void StartThread(System.Threading.Thread thread, object o)
        {
            // The same as the overload above, but the object is passed to the thread's
            // parameterized start method.
            _threads.Add(thread);
            thread.Start(o);
        }

        #region handle AGM manager events

        private void mgr_OnAGMLost(AGM2Info agm)
        {
        }

        private void mgr_OnAGMDetected(AGM2Info agm)
        {
        }

        private void mgr_OnAGMDiscoveryCompleted(AGM2Manager mgr)
        {
        }

        private void mgr_OnAGMDiscoveryStarted(AGM2Manager mgr)
        {
        }

        #endregion
    }
}
