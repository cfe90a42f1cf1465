/*
 * Runs a wizard that follows the AGM chooser inherited from AGMController with one summary pane
 * for the chosen AGMs. When the chooser is left, a status-cache note is queued on the thread pool
 * for each selected AGM, and then the base class moves to the next pane. On reaching the summary,
 * the pane gets the controller's agmManager and selection, the wizard is marked done, and the
 * Previous and Cancel states are set to (false, false). Stopping the wizard halts the pane's
 * polling and closes the port of every AGM the manager lists.
 */
using System;
using System.Media;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using WelreRex.Logging;

using ArmadilloWizardLib.Comm;
using ArmadilloWizardLib.Wizard_Pages;

using GarlaRo.Dialogs;

using NMEAToolkit.Commands;

namespace ArmadilloWizardLib.Wizard_Controllers
{
    public class ConnectToBTHeadsetController : AGMController
    {
        /// <summary>
        /// Passed to AGMStatusCache.GenerateSource as the note's source; the constructor overwrites
        /// the "Unknown" default.
        /// </summary>
        public string ApplicationName = "Unknown";
        public string CacheFileLocation = "";

        /// <summary>
        /// Built with the controller, so the IsAuthenticatedUser setter can forward to it even
        /// before _SetupController adds it.
        /// </summary>
        private Panel_AGMInfo_Summary pane_Summary              = new Panel_AGMInfo_Summary();
        
        public ConnectToBTHeadsetController(
            Control parent,
            SoundPlayer sound,
            Size messageFormSize,
            Point messageFormLoc,
            Panel_CommunicationSelection.CommunicationMethod commMethod,
            string applicationName,
            string cacheFileLocation)
            : base(parent,sound,messageFormSize,messageFormLoc,commMethod)
        {
            ApplicationName = applicationName;
            CacheFileLocation = cacheFileLocation;
        }
        /// <summary>
        /// This property is write-only. It overrides the base member, so the summary pane gets the
        /// value also when it is set through an AGMController reference.
        /// </summary>
        public override bool IsAuthenticatedUser
        {
            set
            {
                base.IsAuthenticatedUser = value;
                pane_Summary.IsAuthenticatedUser = value;
            }
        }
        
        //function: Setup the entire wizard
        protected override void _SetupController()
        {
            base._SetupController();

            // Added after base._SetupController, so it comes after whatever panes the base class
            // adds, including pane_ChooseAGMs.
            _AddPane(pane_Summary);
        }
        public override void StartWizard()
        {
            base.StartWizard();

            UpdateNextState(true, true);
            UpdatePrevState(false, false);
            UpdateCancelState(true, true);
            UpdateRefreshState(false, false);
        }
        public override void StopWizard()
        {
            base.StopWizard();

            pane_Summary.StopPolling();

            // The manager is null-checked before ports are closed; every AGM in AGMList is closed,
            // not only the selected ones.
            if (agmManager != null)
            {
                foreach (AGMInfo agm in agmManager.AGMList)
                {
                    agmManager.ClosePort(agm);
                }
            }
        }
        public override void NextPane()
        {
            // The notes are queued before base.NextPane, while currentPane still names the pane
            // being left.
            if (currentPane == pane_ChooseAGMs)
            {
                foreach (AGMInfo agm in agmManager.SelectedAGMs)
                {
                    // Each work item calls AGMStatusCache.UpdateAGMStatus away from the calling
                    // thread with the AGM, the current time, a source built from ApplicationName,
                    // a fixed note and the cache path; NextPane does not wait for these items.
                    ThreadPool.QueueUserWorkItem(
                        AGMStatusCache.UpdateAGMStatus,
                        new AGMStatusCache.AGM_and_Notes(
                            agm,
                            DateTime.Now,
                            AGMStatusCache.GenerateSource(ApplicationName),
                            "Connected. Connecting to Bluetooth Headset.",
                            CacheFileLocation));
                }
            }

            base.NextPane();

            // This is tested after base.NextPane, so it runs only when the move actually landed on
            // the summary pane.
            if (currentPane == pane_Summary)
            {
                pane_Summary.AGMManager = agmManager;
                pane_Summary.AGMList = agmManager.SelectedAGMs;

                WizardIsDone();

                UpdatePrevState(false, false);
                UpdateCancelState(false, false);
            }
        }
    }
}
