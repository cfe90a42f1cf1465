/*
 * Shows a summary pane for the AGMs picked in the inherited chooser. It differs from the headset
 * wizard only in the status note it records. Leaving the chooser queues one AGMStatusCache update
 * per selected AGM on the thread pool. Arriving at the summary passes the manager and selection to
 * the pane and marks the wizard done. Stopping the wizard stops the pane's polling and closes
 * every known AGM port.
 */
using System.Media;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using WelreRex.Logging;

using ArmadilloWizardLib.Comm;
using ArmadilloWizardLib.Wizard_Pages;

namespace ArmadilloWizardLib.Wizard_Controllers
{
    public class GetAGMSummaryController : AGMController
    {
        /// <summary>
        /// Used only to build the source string for the status-cache notes; the constructor
        /// replaces the default.
        /// </summary>
        public string ApplicationName = "Unknown";
        public string CacheFileLocation = "";

        /// <summary>
        /// Exists from construction, so authentication can reach it before the pane is added to the
        /// wizard.
        /// </summary>
        private Panel_AGMInfo_Summary pane_Summary              = new Panel_AGMInfo_Summary();
        
        public GetAGMSummaryController(
                Control parent, 
                SoundPlayer sound, 
                Size messageFormSize, 
                Point messageFormLoc, 
                Panel_CommunicationSelection.CommunicationMethod commMethod, 
                string applicationName, 
                string cacheFileLocation)
            : base(parent, sound, messageFormSize, messageFormLoc,commMethod)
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

            // Appended after the base panes, making the summary the step after the chooser the
            // base sets up.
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

            // Polling is stopped before the ports are closed.
            pane_Summary.StopPolling();

            // agmManager may be null here, so it is checked before its AGMList is walked and each
            // port is closed.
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
            // Tested before base.NextPane, while the pane being left is still current.
            if (currentPane == pane_ChooseAGMs)
            {
                foreach (AGMInfo agm in agmManager.SelectedAGMs)
                {
                    // The work items run on pool threads and are not awaited; each one carries its
                    // own AGM, timestamp, source, note and cache path.
                    ThreadPool.QueueUserWorkItem(
                        AGMStatusCache.UpdateAGMStatus,
                        new AGMStatusCache.AGM_and_Notes(
                            agm,
                            System.DateTime.Now,
                            AGMStatusCache.GenerateSource(ApplicationName), 
                            "Connected. Getting AGM Information.", 
                            CacheFileLocation));
                }
            }

            base.NextPane();

            // Only a move that lands on the summary pane feeds it data and finishes the wizard.
            if (currentPane == pane_Summary)
            {
                pane_Summary.AGMManager = agmManager;
                pane_Summary.AGMList = agmManager.SelectedAGMs;

                // The wizard is marked done before Previous and Cancel are switched off.
                WizardIsDone();

                UpdatePrevState(false, false);
                UpdateCancelState(false, false);
            }
        }
    }
}
