using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using WelreRex.Logging;

using IxreNia.WizardNavigation;

using NMEAToolkit;
using NMEAToolkit.Commands;

using GarlaRo.Dialogs;

using ArmadilloWizardLib.Comm;
using ArmadilloWizardLib.Dialogs;
using ArmadilloWizardLib.Wizard_Pages;

namespace ArmadilloWizardLib.Wizard_Controllers
{
    /// <summary>
    /// Base of the wizards that work on AGMs chosen by the user: the first pane picks the method of
    /// communication, the second lists the AGMs the matching manager detects. Leaving the list
    /// opens the selected AGMs and reads their settings on a worker thread; derived controllers
    /// add their own panes after these two.
    /// </summary>
    public class AGMController : WizardNavigationController, IDisposable
    {
        #region members and properties
        protected System.Media.SoundPlayer mediaPlayer;

        /// <summary>
        /// Field-initialised, because the base constructor calls _SetupController before the
        /// constructor body runs.
        /// </summary>
        protected Panel_CommunicationSelection pane_CommSelection   = new Panel_CommunicationSelection();
        protected Panel_ChooseAGMs pane_ChooseAGMs                  = new Panel_ChooseAGMs();

        private Size _messageMonitoringFormSize;
        private Point _messageMonitoringFormLoc;
        private MessageMonitoringForm _messageMonitoringForm;

        /// <summary>
        /// Null until the user leaves the communication pane; a new manager is built each time.
        /// </summary>
        protected AGMManager agmManager;

        protected bool _isAuthenticatedUser;
        protected bool _isAuthenticatedSuperUser;

        /// <summary>
        /// Set once the settings of every selected AGM have been read (or failed), so later panes
        /// can wait for values such as the time offset.
        /// </summary>
        protected ManualResetEvent _evtAllAGMInfoReceived           = new ManualResetEvent(false);
        protected static int TIMEOUT_ALLAGMINFO                     = 30000; // 30 seconds

        /// <summary>
        /// Set by derived controllers when an AGM failed; cleared on each start.
        /// </summary>
        protected bool doneAGMs = false;

        protected List<Thread> _threads = new List<Thread>();
        protected bool _stopThreads;

        public static int DEFAULT_TIMEOUT_STOP_THREADS = 3000; // 3000 msec = 3 seconds
        #endregion

        #region initialization

        public AGMController(Control parent, System.Media.SoundPlayer sound, Size messageMonitoringFormSize, Point messageMonitoringFormLoc, Panel_CommunicationSelection.CommunicationMethod lastSelectedCommSetting)
            : base(parent)
        {
            mediaPlayer = sound;
            _messageMonitoringFormSize = messageMonitoringFormSize;
            _messageMonitoringFormLoc = messageMonitoringFormLoc;

            // The setter is used so the value reaches both panes.
            this.CommMethod = lastSelectedCommSetting;

            pane_ChooseAGMs.SelectionChanged += new Wizard_Pages.EventHandler(pane_ChooseAGMs_SelectionChanged);
            pane_ChooseAGMs.DiscoveryFinished += new Wizard_Pages.EventHandler(pane_ChooseAGMs_DiscoveryFinished);
            pane_ChooseAGMs.ForgetAGMs += new Wizard_Pages.EventHandler(pane_ChooseAGMs_ForgetAGMs);
        }
        #endregion

        #region properties

        public void Dispose()
        {
            this.Cleanup();
        }

        /// <summary>
        /// Size and location of the message monitor, updated when the user closes it, so the caller
        /// can keep them for the next run.
        /// </summary>
        public Size MessageMonitoringFormSize
        {
            get { return _messageMonitoringFormSize; }
        }

        public Point MessageMonitoringFormLoc
        {
            get { return _messageMonitoringFormLoc; }
        }

        /// <summary>
        /// The method chosen on the communication pane, so the caller can keep the last choice.
        /// </summary>
        public Panel_CommunicationSelection.CommunicationMethod CommMethod
        {
            get { return pane_CommSelection.CommMethod; }
            set
            {
                pane_CommSelection.CommMethod = value;
                pane_ChooseAGMs.CommMethod = value;
            }
        }

        public AGMManager AGMManager
        {
            get { return this.agmManager; }
        }

        /// <summary>
        /// Virtual so derived controllers also receive it through an AGMController reference.
        /// Authenticated users may open the message monitor.
        /// </summary>
        public virtual bool IsAuthenticatedUser
        {
            set
            {
                _isAuthenticatedUser = value;
                pane_CommSelection.IsAuthenticatedUser = value;
            }
        }

        public bool IsAuthenticatedSuperUser
        {
            set
            {
                _isAuthenticatedSuperUser = value;
                pane_CommSelection.IsAuthenticatedSuperUser = value;
            }
        }

        protected override void _SetupController()
        {
            base._AddPane(pane_CommSelection);
            base._AddPane(pane_ChooseAGMs);
        }

        #endregion

        public override void Cleanup()
        {
            StopThreads(AGMController.DEFAULT_TIMEOUT_STOP_THREADS);
            base.Cleanup();
        }

        /// <summary>
        /// Called by the host when its form closes. Derived controllers abort their own threads.
        /// </summary>
        public virtual void KillThreads()
        {
            StopThreads(0);
        }

        #region base class overrides

        public override void StartWizard()
        {
            doneAGMs = false;
            _stopThreads = false;
            _evtAllAGMInfoReceived.Reset();

            // Shows the communication pane; the manager is built when the user leaves it.
            base.StartWizard();
            UpdateRefreshState(false, false);
        }

        /// <summary>
        /// Safe to call more than once: the host calls Cancel from its Cancel button and again
        /// while closing.
        /// </summary>
        public override void StopWizard()
        {
            base.StopWizard();

            if (_messageMonitoringForm != null)
            {
                _messageMonitoringForm.Close();
            }

            StopThreads(AGMController.DEFAULT_TIMEOUT_STOP_THREADS);

            if (agmManager != null)
            {
                // Stopping discovery waits for the discovery thread, which may be marshalling into
                // the panes, so it runs off this thread while this one keeps pumping messages.
                AGMManager mgr = agmManager;
                Thread t = new Thread(delegate()
                {
                    mgr.StopAGMDiscovery();
                    mgr.CloseAllPorts();
                });
                t.IsBackground = true;
                t.Name = "Stop AGM Manager";
                t.Start();
                _WaitForThreadsToComplete(new List<Thread>(new Thread[] { t }));

                // A shared radio may still report devices to this manager; they must not reach
                // the panes of a closed wizard.
                _DetachEvents(mgr);
            }
        }

        public override void NextPane()
        {
            if (this.currentPane == this.pane_CommSelection)
            {
                if (!_CreateAGMManager())
                {
                    return;
                }

                base.NextPane();

                // Next waits for a selection.
                UpdateNextState(true, agmManager.SelectedAGMs.Count > 0);
                UpdateRefreshState(true, false);

                if (agmManager.StartsWithRefresh)
                    agmManager.Refresh();
                else
                {
                    // No search runs until the user refreshes, so the list leaves its search state.
                    agmManager.StartAGMDiscovery();
                    pane_ChooseAGMs.StopAGMSearch();
                    UpdateRefreshState(true, agmManager.SupportsRefresh);
                }

                _ShowMessageMonitoringForm();
            }
            else if (this.currentPane == this.pane_ChooseAGMs)
            {
                UpdateRefreshState(false, false);

                // The settings are read in the background; panes that need them wait on
                // _evtAllAGMInfoReceived.
                _evtAllAGMInfoReceived.Reset();
                Thread t = new Thread(new ThreadStart(_GetAllAGMInfo));
                t.IsBackground = true;
                t.Name = "Getting AGM Information";
                StartThread(t);

                base.NextPane();
            }
            else
            {
                base.NextPane();
            }
        }

        public override void PrevPane()
        {
            base.PrevPane();

            if (this.currentPane == this.pane_CommSelection)
            {
                // A new manager is built when the user goes on again.
                UpdateRefreshState(false, false);
            }
            else if (this.currentPane == this.pane_ChooseAGMs)
            {
                UpdateNextState(true, agmManager.SelectedAGMs.Count > 0);
                UpdateRefreshState(true, agmManager.SupportsRefresh);
            }
        }

        public override void Refresh()
        {
            if (this.currentPane == this.pane_ChooseAGMs && agmManager != null)
            {
                // Turned back on when discovery finishes.
                UpdateRefreshState(true, false);
                agmManager.Refresh();
            }
        }

        public override void Cancel()
        {
            base.Cancel();
        }

        #endregion

        #region AGM manager

        /// <summary>
        /// Builds the manager for the chosen method and sets up the AGM list for it. Returns false,
        /// with a message, when no method is chosen.
        /// </summary>
        protected bool _CreateAGMManager()
        {
            AGMManager mgr;
            try
            {
                switch (pane_CommSelection.CommMethod)
                {
                    case Panel_CommunicationSelection.CommunicationMethod.Bluetooth:
                        mgr = new AGMBluetoothManager();
                        break;
                    case Panel_CommunicationSelection.CommunicationMethod.USB:
                        mgr = new AGMUSBManager();
                        break;
                    case Panel_CommunicationSelection.CommunicationMethod.Remote:
                        mgr = new AGMNetworkManager();
                        break;
                    default:
                        pane_CommSelection.ShowMessage("Communication", "Please choose your method of communication.", MessageForm.MessageFormType.Warning);
                        return false;
                }
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.Log("AGMController: Failed to create the AGM manager: " + e.Message, ApplicationLogger.Severity.Error);
                pane_CommSelection.ShowMessage("Communication", "Failed to start communication: " + e.Message, MessageForm.MessageFormType.Error);
                return false;
            }

            _SetAGMManager(mgr);

            pane_ChooseAGMs.agmManager = mgr;
            pane_ChooseAGMs.Button_ChoosePort.Visible = mgr.AllowPortSelection;
            // A lower limit set by a derived controller is kept.
            if (mgr.MaxConnections > 0)
            {
                pane_ChooseAGMs.MaxSelectedItems = Math.Min(pane_ChooseAGMs.MaxSelectedItems, mgr.MaxConnections);
            }
            pane_ChooseAGMs.RememberAGMs = (mgr.myStore != null);
            return true;
        }

        /// <summary>
        /// Attaches the agmManager events
        /// </summary>
        protected void _AttachEvents(AGMManager mgr)
        {
            mgr.AGMDiscoveryStarted += new AGMEventHandler(mgr_OnAGMDiscoveryStarted);
            mgr.AGMDiscoveryCompleted += new AGMEventHandler(mgr_OnAGMDiscoveryCompleted);
            mgr.AGMDetected += new AGMInfoHandler(mgr_OnAGMDetected);
            mgr.AGMLost += new AGMInfoHandler(mgr_OnAGMLost);
        }

        /// <summary>
        /// Detaches the agmManager events
        /// </summary>
        protected void _DetachEvents(AGMManager mgr)
        {
            mgr.AGMDiscoveryStarted -= new AGMEventHandler(mgr_OnAGMDiscoveryStarted);
            mgr.AGMDiscoveryCompleted -= new AGMEventHandler(mgr_OnAGMDiscoveryCompleted);
            mgr.AGMDetected -= new AGMInfoHandler(mgr_OnAGMDetected);
            mgr.AGMLost -= new AGMInfoHandler(mgr_OnAGMLost);
        }

        /// <summary>
        /// Replaces the manager. The old one is detached first, its AGMs leave the list and its
        /// ports are closed, so it cannot call back into this controller.
        /// </summary>
        protected void _SetAGMManager(AGMManager agmMgr)
        {
            if (this.agmManager != null)
            {
                _DetachEvents(this.agmManager);
                foreach (AGMInfo agm in this.agmManager.AGMList)
                {
                    pane_ChooseAGMs.RemoveAGMFromListBox(agm);
                }
                this.agmManager.Dispose();
            }

            this.agmManager = agmMgr;

            // set up events for AGM discovery
            _AttachEvents(this.agmManager);

            if (_messageMonitoringForm != null)
            {
                _messageMonitoringForm.AGMManager = this.agmManager;
            }
        }

        /// <summary>
        /// Opens the message monitor on the current manager when the user ticked "Show AGM
        /// Messages".
        /// </summary>
        protected void _ShowMessageMonitoringForm()
        {
            if (!pane_CommSelection.ShowAGMMessages || _messageMonitoringForm != null)
            {
                return;
            }

            _messageMonitoringForm = new MessageMonitoringForm(agmManager);
            _messageMonitoringForm.StartPosition = FormStartPosition.Manual;
            if (!_messageMonitoringFormSize.IsEmpty)
            {
                _messageMonitoringForm.Size = _messageMonitoringFormSize;
            }
            _messageMonitoringForm.Location = _messageMonitoringFormLoc;
            _messageMonitoringForm.FormClosed += new FormClosedEventHandler(_messageMonitoringForm_FormClosed);
            _messageMonitoringForm.Show();
        }

        private void _messageMonitoringForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            _messageMonitoringFormSize = _messageMonitoringForm.Size;
            _messageMonitoringFormLoc = _messageMonitoringForm.Location;
            _messageMonitoringForm = null;
        }

        #endregion

        #region threads

        /// <summary>
        /// Worker thread started on leaving the AGM list: stops discovery, then opens each
        /// selected AGM, puts it in configuration mode and reads all its parameters and its
        /// monitoring state. The event is set even when an AGM fails.
        /// </summary>
        protected void _GetAllAGMInfo()
        {
            try
            {
                agmManager.StopAGMDiscovery();

                foreach (AGMInfo agm in new List<AGMInfo>(agmManager.SelectedAGMs))
                {
                    // A unit already in configuration mode has its port open.
                    if (agm.Mode != AGMInfo.CONFIG_MODE && !agmManager.OpenPort(agm))
                    {
                        ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to open port.", ApplicationLogger.Severity.Error);
                        continue;
                    }
                    if (!agmManager.SetConfigMode(agm))
                    {
                        ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to enter configuration mode.", ApplicationLogger.Severity.Error);
                        continue;
                    }

                    foreach (PARAMETERS param in Enum.GetValues(typeof(PARAMETERS)))
                    {
                        if (_stopThreads)
                        {
                            return;
                        }
                        GetParam cmd = new GetParam(param);
                        if (!agmManager.SendCommand(agm, cmd.Sentence, true))
                        {
                            ApplicationLogger.Instance.Log(agm.AGMName + ": No response to GetParam " + param.ToString(), ApplicationLogger.Severity.Warning);
                        }
                    }

                    GetState cmdMonitor = new GetState(GetState.STATES.MONITOR);
                    agmManager.SendCommand(agm, cmdMonitor.Sentence, false);
                }
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.Log("AGMController: Failed to get AGM information: " + e.Message, ApplicationLogger.Severity.Error);
            }
            finally
            {
                _evtAllAGMInfoReceived.Set();
            }
        }

        /// <summary>
        /// Blocks until every thread has ended, pumping messages meanwhile, because the threads
        /// update the panes through Invoke.
        /// </summary>
        protected void _WaitForThreadsToComplete(List<Thread> threads)
        {
            while (threads.Exists(delegate(Thread t) { return t.IsAlive; }))
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Signals the tracked threads through _stopThreads, waits (pumping messages) and aborts
        /// those still alive after timeoutBeforAbort ms.
        /// </summary>
        protected void StopThreads(int timeoutBeforAbort)
        {
            _stopThreads = true;
            int timeout = 0;

            while (_threads.Exists(delegate(Thread t) { return t.IsAlive; }) && timeout <= timeoutBeforAbort)
            {
                Application.DoEvents();
                Thread.Sleep(50);
                timeout += 50;
            }

            foreach (Thread thread in _threads)
            {
                if (thread.IsAlive)
                {
                    thread.Abort();
                }
            }
            _threads.Clear();
        }

        /// <summary>
        /// Threads must be started through this helper to be tracked by StopThreads.
        /// </summary>
        protected void StartThread(Thread thread)
        {
            _threads.Add(thread);
            thread.Start();
        }

        #endregion

        #region handle AGM manager and pane events

        private void mgr_OnAGMLost(object sender, AGMInfo agm)
        {
            // The Bluetooth manager may report a device it never created an AGM for.
            if (agm != null)
            {
                pane_ChooseAGMs.RemoveAGMFromListBox(agm);
            }
        }

        private void mgr_OnAGMDetected(object sender, AGMInfo agm)
        {
            pane_ChooseAGMs.AddAGMToListBox(agm);
        }

        private void mgr_OnAGMDiscoveryCompleted(object sender)
        {
            pane_ChooseAGMs.StopAGMDetection();
        }

        private void mgr_OnAGMDiscoveryStarted(object sender)
        {
            pane_ChooseAGMs.StartAGMDetection();
        }

        /// <summary>
        /// Copies the list selection into SelectedAGMs, which the later panes read, and allows Next
        /// once something is selected.
        /// </summary>
        private void pane_ChooseAGMs_SelectionChanged(object sender)
        {
            if (agmManager == null)
            {
                return;
            }

            agmManager.SelectedAGMs.Clear();
            foreach (object o in pane_ChooseAGMs.ListBox_DetectedAGMs.SelectedItems)
            {
                agmManager.SelectedAGMs.Add((AGMInfo)o);
            }

            if (this.currentPane == this.pane_ChooseAGMs)
            {
                UpdateNextState(true, agmManager.SelectedAGMs.Count > 0);
            }

            if (_messageMonitoringForm != null)
            {
                _messageMonitoringForm.UpdateSelectedAGMCount();
            }
        }

        private void pane_ChooseAGMs_DiscoveryFinished(object sender)
        {
            // Discovery is also stopped when the user leaves the list or the wizard stops.
            if (this.currentPane != this.pane_ChooseAGMs || !pane_ChooseAGMs.Visible || agmManager == null)
            {
                return;
            }

            UpdateRefreshState(true, agmManager.SupportsRefresh);

            if (pane_ChooseAGMs.ListBox_DetectedAGMs.Items.Count == 0)
            {
                new MessageForm().ShowNoModal(pane_ChooseAGMs, "AGM Detection", agmManager.Message_NoAGMsFound, MessageForm.MessageFormType.Info);
            }
        }

        /// <summary>
        /// Raised before the pane removes the selected AGMs from its list.
        /// </summary>
        private void pane_ChooseAGMs_ForgetAGMs(object sender)
        {
            foreach (object o in pane_ChooseAGMs.ListBox_DetectedAGMs.SelectedItems)
            {
                agmManager.RemoveAGMFromCache((AGMInfo)o);
            }
        }

        #endregion
    }
}
