/*
 * Hibernates the AGM picked in the inherited chooser, which is limited to one item. Entering the
 * time pane starts a background thread that copies the AGM's time offset into the pane and asks
 * the AGM for its current UTC time, up to three tries. A callback stores the time and signals an
 * AutoResetEvent. Entering the progress pane starts one thread per selected AGM. Each thread
 * either clears the wake alarm, or sets the wake time, stops monitoring and orders a shutdown.
 * ShowError routes messages to whichever of the two panes is current.
 */
using System;
using System.Media;
using System.Drawing;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;

using WelreRex.Logging;

using NMEAToolkit;
using NMEAToolkit.Commands;

using ArmadilloWizardLib.Comm;
using ArmadilloWizardLib.Wizard_Pages;

using GarlaRo.Dialogs;

namespace ArmadilloWizardLib.Wizard_Controllers
{
    public class HibernateAGMsController : AGMController
    {
        /// <summary>
        /// Milliseconds each WaitOne allows for an AGM reply, so one try waits at most 3 s.
        /// </summary>
        protected static int TIMEOUT_RESPONSE = 3000;
        protected UnmanagedMemoryStream _endSound;
        public string ApplicationName = "Unknown";
        public string CacheFileLocation = "";

        /// <summary>
        /// Wraps an AGM and its wake time into the single object a ParameterizedThreadStart
        /// accepts. A TimeToWakeUp of DateTime.MinValue tells Thread_HibernateAGM to clear the
        /// alarm instead of setting it.
        /// </summary>
        public class AGM_and_DateTime
        {
            public AGMInfo AGM;
            public DateTime TimeToWakeUp = DateTime.MinValue;
        }

        /// <summary>
        /// Holds the threads of the batch in progress so that KillThreads can abort them; it is
        /// emptied once the batch has been waited on.
        /// </summary>
        private List<Thread> _threadsHibernate = new List<Thread>();
        private Panel_ChooseWakeUpTimeWithOffset pane_ChooseTime    = new Panel_ChooseWakeUpTimeWithOffset();
        private Panel_Progress pane_Progress                        = new Panel_Progress();

        /// <summary>
        /// Set by the current-time callback and waited on by _GetAGMCurrentTime; as an
        /// AutoResetEvent it releases one wait per Set.
        /// </summary>
        protected AutoResetEvent _evtCurrentTimeReceived            = new AutoResetEvent(false);
        /// <summary>
        /// DateTime.MinValue means no time has been read yet for the selected AGM.
        /// </summary>
        protected DateTime _agmCurrentTime                          = DateTime.MinValue;

        public HibernateAGMsController(
            Control parent,
            SoundPlayer sound,
            Size messageFormSize,
            Point messageFormLoc,
            UnmanagedMemoryStream endSound,
            Panel_CommunicationSelection.CommunicationMethod commMethod,
            string applicationName,
            string cacheFileLocation)
            : base(parent, sound, messageFormSize, messageFormLoc,commMethod)
        {
            _endSound = endSound;
            ApplicationName = applicationName;
            CacheFileLocation = cacheFileLocation;
        }

        public override void KillThreads()
        {
            foreach (Thread t in _threadsHibernate)
            {
                t.Abort();
            }
        }

        //function: Setup the entire wizard
        protected override void _SetupController()
        {
            base._SetupController();

            // Only one AGM can be chosen, which is why _GetAGMCurrentTime reads just
            // SelectedAGMs[0].
            pane_ChooseAGMs.MaxSelectedItems = 1;

            _AddPane(pane_ChooseTime);
            _AddPane(pane_Progress);
        }
        public override void StartWizard()
        {
            base.StartWizard();
            UpdateRefreshState(false, false);
        }
        public override void NextPane()
        {
            if (currentPane == pane_ChooseAGMs)
            {
                // The AGM may have changed, so its time is read again on the time pane.
                _agmCurrentTime = DateTime.MinValue;

                foreach (AGMInfo agm in agmManager.SelectedAGMs)
                {
                    ThreadPool.QueueUserWorkItem(
                        AGMStatusCache.UpdateAGMStatus,
                        new AGMStatusCache.AGM_and_Notes(
                            agm,
                            System.DateTime.Now,
                            AGMStatusCache.GenerateSource(ApplicationName), 
                            "Connected. Hibernating AGM.", 
                            CacheFileLocation));
                }
            }

            base.NextPane();

            if (currentPane == pane_ChooseTime)
            {
                // Next is set to (true, false) here and to (true, true) only after the AGM's time
                // arrives.
                UpdateNextState(true, false);

                pane_ChooseTime.Status = "Retrieving current time from AGM";

                ApplicationLogger.Instance.Log("HibernateAGMsController nextpane is choose time", ApplicationLogger.Severity.INFO);

                // The time is fetched on a background thread so NextPane returns at once; the
                // thread sets the pane status and the Next state itself.
                Thread thr = new Thread(new ThreadStart(_GetAGMCurrentTime));
                thr.IsBackground = true;
                thr.Name = "Getting Current Time from AGM";
                thr.Start();
            }
            else if (currentPane == pane_Progress)
            {
                // Once hibernation starts, Previous and Cancel are switched off.
                UpdatePrevState(false, false);
                UpdateCancelState(false, false);
                UpdateNextState(true, false);

                pane_Progress.SetPaneCursor(Cursors.WaitCursor);
                pane_Progress.SetProgressLabel("Starting Hibernation...");
                // The maximum is one unit per AGM; each thread adds one when it finishes, on
                // success or on failure.
                pane_Progress.SetProgressMax(agmManager.SelectedAGMs.Count);
                pane_Progress.SetProgressValue(0);
                
                foreach (AGMInfo agm in agmManager.SelectedAGMs)
                {
                    Thread t = new Thread(new ParameterizedThreadStart(Thread_HibernateAGM));
                    t.Name = "Hibernate AGM: " + agm.AGMName;
                    t.IsBackground = true;

                    // Each thread is recorded before it starts, so KillThreads can reach every
                    // thread of this batch.
                    _threadsHibernate.Add(t);

                    DateTime time = DateTime.MinValue;

                    // With ClearWakeUpAlarm set, time stays DateTime.MinValue, which makes the
                    // thread clear the alarm.
                    if (!pane_ChooseTime.ClearWakeUpAlarm)
                    {
                        time = pane_ChooseTime.WakeUpDate;
                        // The chosen date is moved back by the AGM's offset to match the GMT+0
                        // clock shown on the time pane. For example, a 08:00 wake-up with
                        // OffsetHours 2 is sent as 06:00, and an offset of -5 makes it 13:00.
                        time = time.AddHours(pane_ChooseTime.OffsetHours * -1.0f);
                    }

                    AGM_and_DateTime agm_and_time = new AGM_and_DateTime();
                    agm_and_time.AGM = agm;
                    agm_and_time.TimeToWakeUp = time;

                    t.Start(agm_and_time);
                }

                // Clearing the list after the wait leaves KillThreads nothing from a batch that
                // has already run.
                _WaitForThreadsToComplete(_threadsHibernate);
                _threadsHibernate.Clear();

                pane_Progress.SetPaneCursor(Cursors.Default);
                pane_Progress.SetProgressLabel("Finished setting Hibernation Times");

                //play the end sound
                WizardIsDone();

                // The end sound is played through the inherited player once the wizard is marked
                // done.
                mediaPlayer.Stream = _endSound;
                mediaPlayer.Play();
            }
        }
        public override void PrevPane()
        {
            base.PrevPane();
        }

        /// <summary>
        /// Without an AGM, the progress pane attaches the message to every selected AGM; on the
        /// time pane it is shown once. Any other pane drops it.
        /// </summary>
        public void ShowError(string s)
        {
            if (currentPane == pane_Progress)
            {
                foreach (AGMInfo agm in agmManager.SelectedAGMs)
                {
                    pane_Progress.AddExceptionToAGM(agm, new Exception(s));
                }
            }
            else if (currentPane == pane_ChooseTime)
            {
                pane_ChooseTime.ShowError(s);
            }
        }
        /// <summary>
        /// The per-AGM form, used by the hibernate threads so that only the failing AGM is marked
        /// on the progress pane.
        /// </summary>
        public void ShowError(AGMInfo agm, string s)
        {
            if (currentPane == pane_Progress)
            {
                pane_Progress.AddExceptionToAGM(agm, new Exception(s));
            }
            else if (currentPane == pane_ChooseTime)
            {
                pane_ChooseTime.ShowError(s);
            }
        }
        //function: Threads: Get AGM Current time
        protected void _GetAGMCurrentTime()
        {
            //Already received current time?
            if (_agmCurrentTime != DateTime.MinValue)
            {
                // The time is cleared whenever the AGM list is left, so a held time was read for
                // this AGM already.
                return;
            }

            //Wait for application to finish getting AGM info (for offset information)
            _evtAllAGMInfoReceived.WaitOne(TIMEOUT_ALLAGMINFO);

            //Lost connection?
            if (agmManager == null)
            {
                // Without a manager there is no AGM to ask, so the time pane keeps its retrieving
                // status.
                return;
            }

            // At most one AGM is selected, so the first entry is the one to hibernate.
            AGMInfo agm = agmManager.SelectedAGMs[0];

            //Save the agms time offset (double.MinValue means the AGM did not report one)
            if (agm.TimeOffset != double.MinValue)
                pane_ChooseTime.OffsetHours = agm.TimeOffset;

            //Add handler that receives current time
            agmManager.NMEA_CURRENTTIMEReceived += new NMEA_CURRENTTIMEHandler(agmManager_NMEA_CURRENTTIMEReceived);

            // The finally block removes the handler on every path out of the try, including the
            // early return after three failures.
            try
            {
                // A failed send and a timed-out reply each use up one try, so the loop ends after
                // three failures or on the first reply.
                int tries = 3;       //try to request time 3 times
                GETCURRENTTIME cmd = new GETCURRENTTIME();
                
                while (tries > 0)
                {
                    ApplicationLogger.Instance.Log("HibernateAGMsController_Threads: _GetCurrentTime(), try " + tries.ToString(), ApplicationLogger.Severity.INFO);

                    // A failed send shows a dialog right away and does not wait for a reply.
                    if (!agmManager.SendCommand(agm, cmd.Sentence,false))
                    {
                        new MessageForm().ShowMsg(null, "Error", "Failed to request current time from AGM", MessageForm.MessageFormType.OK);
                        pane_ChooseTime.Status = "Failed to request current time from AGM";
                        tries--;
                    }
                    else
                    {
                        //did we get the time?
                        if (_evtCurrentTimeReceived.WaitOne(TIMEOUT_RESPONSE))
                        {
                            Thread.Sleep(500);
                            // The Next state is set to (true, true) only after a reply has filled
                            // _agmCurrentTime.
                            UpdateNextState(true, true);
                            break;
                        }
                        // A reply that misses the 3 s window costs one try; the status shows how
                        // many tries were left before this one.
                        ApplicationLogger.Instance.Log("Failed to receive GetCurrentTime response. Trying again...", ApplicationLogger.Severity.WARN);
                        pane_ChooseTime.Status = "Failed to request current time from AGM (" + tries.ToString() + ")";
                        tries--;
                    }
                }

                // tries reaches 0 only when every attempt failed; a break leaves it at 1 or more.
                if (tries == 0)
                {
                    new MessageForm().ShowMsg(null, "Error", "Failed to retrieve current time from AGM. Cannot hibernate AGM.", MessageForm.MessageFormType.OK);
                    pane_ChooseTime.Status = "Failed to retrieve current time from AGM. Cannot hibernate AGM.";
                    return;
                }
                // The callback stores CurrentUTCTime, hence the GMT+0 label.
                pane_ChooseTime.Status = "Current AGM Time: " + _agmCurrentTime.ToString("yyyy/MM/dd HH:mm:ss") + " GMT+0";
            }
            finally
            {
                agmManager.NMEA_CURRENTTIMEReceived -= new NMEA_CURRENTTIMEHandler(agmManager_NMEA_CURRENTTIMEReceived);
            }
            // This is reached only after a reply, because the failure path returns inside the try.
            pane_ChooseTime.CurrentAGMTime = _agmCurrentTime;
        }
        private void agmManager_NMEA_CURRENTTIMEReceived(object sender, ArmadilloWizardLib.Comm.AGMInfo agm, ResponseCURRENTTIMEEventArgs e)
        {
            // The time is stored before Set, so the waiting thread reads the new value once
            // WaitOne returns true.
            _agmCurrentTime = e.Message.CurrentUTCTime;
            _evtCurrentTimeReceived.Set();
        }

        //function: Thread: Hibernate AGM
        protected void Thread_HibernateAGM(object agm_and_time)
        {
            AGMInfo agm = null;

            try
            {
                // A failed cast throws before agm is assigned, which is why the catch handles a
                // null agm.
                AGM_and_DateTime agmAndTime = (AGM_and_DateTime)agm_and_time;
                DateTime time = agmAndTime.TimeToWakeUp;
                agm = agmAndTime.AGM;

                // Three progress steps per AGM. The clear path reports 2/3 (about 0.67). The set
                // path reports 1/3 after the wake time, 2/3 after ready and 3/3 after shutdown.
                double numSteps = 3.0;
                double stepCounter = 0.0;

                if (time == DateTime.MinValue)
                {
                    pane_Progress.AddAGMStatus(agm, "Clearing Wake Up Alarm...");
                    CLEARWAKEALARM cmd = new CLEARWAKEALARM();
                    // Only a successful send waits for the wake-status reply; a failed send or a
                    // missing reply throws to the catch.
                    if (agmManager.SendCommand(agm, cmd.Sentence, false))
                    {
                        if (!agm.evtWakeUpStatReceived.WaitOne(TIMEOUT_RESPONSE))
                        {
                            throw new Exception("Did not receive a response to Set Wake Up command");
                        }
                        stepCounter++;
                        stepCounter++;

                        pane_Progress.UpdateAGMStatusWithPercentage(agm, "Clear Wake Up Alarm Sent", stepCounter / numSteps);
                    }
                    else
                    {
                        throw new Exception("Failed to send Clear Wake Up command");
                    }
                    pane_Progress.AddAGMStatus(agm, "Done Clearing Wake Up Alarms");
                }
                else
                {
                    // Up to three sends of the wake time. The loop stops early only when the AGM
                    // reports back exactly the requested time. If the time never matches, the
                    // thread goes on to the ready and shutdown steps anyway.
                    for (int i = 0; i < 3; i++)
                    {
                        //SETWAKEALARM
                        ApplicationLogger.Instance.Log(agm.ToString() + ": Sending Wake Up Time [try #" + (i + 1).ToString() + "]...");
                        pane_Progress.AddAGMStatus(agm, "Sending Wake Up Time [" + (i+1).ToString() + "]...");
                        SETWAKEALARM cmdWake = new SETWAKEALARM(time);
                        // The send result is not checked here; a lost send shows up as the missing
                        // reply below.
                        agmManager.SendCommand(agm, cmdWake.Sentence, false);

                        //wait for response event.....


                        if (!agm.evtWakeUpStatReceived.WaitOne(TIMEOUT_RESPONSE))
                        {
                            throw new Exception("Did not receive a response to Set Wake Up command");
                        }

                        //wait for a second response as confirmation of the wake up time
                        agm.evtWakeUpStatReceived.WaitOne(TIMEOUT_RESPONSE);

                        // agm.WakeUpTime is compared against the requested time after both reply
                        // waits.
                        if (agm.WakeUpTime == time)
                        {
                            string str = "Wakeup time confirmed to be: [" + agm.WakeUpTime.ToString("yyyy/MM/dd HH:mm:ss") + "]";
                            ApplicationLogger.Instance.Log(str);
                            pane_Progress.AddAGMStatus(agm, str);
                            break;
                        }
                    }
                    // One step is counted for the wake time whether or not it was confirmed.
                    stepCounter++;
                    pane_Progress.UpdateAGMStatusWithPercentage(agm, "Wake Up Time sent", stepCounter / numSteps);


                    //put the AGM into ready state
                    StopMonitor stopMonitorCmd = new StopMonitor();
                    pane_Progress.AddAGMStatus(agm, "Instructing AGM to go to ready state...");
                    // A failed stop-monitor or shutdown send is only logged as a warning, and its
                    // progress step is still counted.
                    if (!agmManager.SendCommand(agm, stopMonitorCmd.Sentence, false))
                    {
                        ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to send stop monitor command." , ApplicationLogger.Severity.WARN);
                    }
                    stepCounter++;
                    pane_Progress.UpdateAGMStatusWithPercentage(agm, "Set to Ready", stepCounter / numSteps);


                    //instruct the AGM to shut down after disconnect
                    SHUTDOWN shutdownCmd = new SHUTDOWN();
                    pane_Progress.AddAGMStatus(agm, "Instructing AGM to shut down after disconnect...");
                    if (!agmManager.SendCommand(agm, shutdownCmd.Sentence, false))
                    {
                        ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to send shutdown command.", ApplicationLogger.Severity.WARN);
                    }
                    stepCounter++;
                    pane_Progress.UpdateAGMStatusWithPercentage(agm, "Instructed to Reboot", stepCounter / numSteps);


                    pane_Progress.AddAGMStatus(agm, "Done Setting Hibernation");
                }

                //finished
                pane_Progress.IncrementProgressValueBy(1);
            }
            catch (Exception e)
            {
                // agm is null when the failure came before it was assigned, so a fallback name is
                // logged.
                string AGMName = "Unknown AGM";
                if (agm != null)
                {
                    AGMName = agm.AGMName;
                }

                string s = "Failed to set hibernate time: " + e.Message;
                ShowError(agm, s);

                ApplicationLogger.Instance.Log(AGMName + ": " + s, ApplicationLogger.Severity.ERROR);
                doneAGMs = true;

                // Progress still advances for a failed AGM, so the bar counts every AGM.
                pane_Progress.IncrementProgressValueBy(1);
                // Cancel stays off after a failure, as it was during the run.
                UpdateCancelState(false, false);
            }
        }
    }
}
