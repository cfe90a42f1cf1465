/*
 * Shows one tab per AGM, each holding a Panel_AGMInfo, and runs one background thread per AGM that
 * repeatedly sends status requests through the AGMManager. Setting AGMList stops every current
 * thread, rebuilds the tabs and panels, then starts a new thread for each AGM. All threads share
 * the _stillPolling flag, which both starts and stops them. Threads started before AGMManager is
 * set wait in 100 ms steps until it arrives. Replies to the requests are not read in this class.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using WelreRex.Logging;
using NMEAToolkit.Commands;

using ArmadilloWizardLib.Comm;
using ArmadilloWizardLib.Dialogs;

namespace ArmadilloWizardLib.Wizard_Pages {
  public partial class Panel_AGMInfo_Summary : System.Windows.Forms.UserControl {
    // ================================================================================================================
    // Instance Fields
    // ================================================================================================================
    protected AGMManager _agmMgr;
    /// <summary>
    /// Given to each panel when it is created. Later changes reach existing panels through
    /// IsAuthenticatedUser.
    /// </summary>
    protected bool _isAuthenticated = false;
    protected List<AGMInfo> _AGMList = new List<AGMInfo>();
    protected List<Panel_AGMInfo> _infoPanels = new List<Panel_AGMInfo>();
    /// <summary>
    /// Holds the threads from the latest start. It is cleared only after all of them have stopped.
    /// </summary>
    protected List<Thread> _threadList = new List<Thread>();
    /// <summary>
    /// Shared by all polling threads. Each one checks it at least every 100 ms while waiting
    /// between cycles.
    /// </summary>
    protected bool _stillPolling = true;

    // ================================================================================================================
    // Constructor, Destructor, and Properties
    // ================================================================================================================
    public Panel_AGMInfo_Summary() {
      InitializeComponent();
    }

    public Panel_AGMInfo_Summary(bool isAuthenticated) {
      InitializeComponent();
      _isAuthenticated = isAuthenticated;
    }

    /// <summary>
    /// The setter stops the old threads before replacing the list, so no thread is still polling
    /// while tabs are rebuilt. Assigning the same list again also restarts polling.
    /// </summary>
    public List<AGMInfo> AGMList { 
      get { return this._AGMList; }
      set {
        // Stop any threads that may be running
        _StopExistingAGMPollingThreads();

        // Set list and recreate UI
        _AGMList = value;
        _CreateAGMInfo();

        // Start new polling threads
        _StartAGMPollingThreads();
      }
    }

    /// <summary>
    /// Write-only. Each polling cycle reads it, so setting it after polling starts takes effect on
    /// the next check.
    /// </summary>
    public AGMManager AGMManager { set { _agmMgr = value; } }

    /// <summary>
    /// Stores the value for panels built later and pushes it to every existing panel.
    /// </summary>
    public bool IsAuthenticatedUser { 
      set {
        this._isAuthenticated = value;
        foreach (Panel_AGMInfo info in this._infoPanels) {
          info.IsAuthenticatedUser = value;
        }
      }
    }

    // ================================================================================================================
    // Instance Methods
    // ================================================================================================================
    protected void _CreateAGMInfo() {
      // Removes all tabs, including the placeholder tab, then builds one tab per AGM in list
      // order, named after the AGM.
      _infoPanels.Clear();
      this.AGMsTabControl.Tabs.Clear();

      foreach (AGMInfo agm in AGMList) {
        Infragistics.Win.UltraWinTabControl.UltraTab tab = this.AGMsTabControl.Tabs.Add();
        tab.Text = agm.AGMName;

        Panel_AGMInfo infoPanel = new Panel_AGMInfo(_isAuthenticated);
        infoPanel.Parent = tab.TabPage;
        infoPanel.Left = 0;
        infoPanel.Width = tab.TabPage.Width;
        infoPanel.Top = 0;
        infoPanel.Height = tab.TabPage.Height;
        // The panel starts at the tab page's size and is anchored on all sides, so it resizes with
        // the tab control.
        infoPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right);
        infoPanel.AutoScroll = true;

        _infoPanels.Add(infoPanel);
        infoPanel.UserClickedNoGPSSession += new Panel_AGMInfo.InfoPanelEvent(infoPanel_UserClickedNoGPSSession);
        infoPanel.UserClickedRefresh += new Panel_AGMInfo.InfoPanelEvent(infoPane_UserClickedRefresh);
        // The AGM is assigned last, after the events are wired.
        infoPanel.AGM = agm;
      }
    }

    /// <summary>
    /// Sends SETNONGPSSESSION to the panel's AGM. If AGMManager was never set, the call throws and
    /// the error is logged here.
    /// </summary>
    private void infoPanel_UserClickedNoGPSSession(Panel_AGMInfo infoPanel) {
      try {
        if (infoPanel.AGM != null) {
          SETNONGPSSESSION cmd = new SETNONGPSSESSION();
          if (!_agmMgr.SendCommand(infoPanel.AGM, cmd.Sentence, false)) ApplicationLogger.Instance.Log(infoPanel.AGM.AGMName + ": Failed to send SETNONGPSSESSION.");
        }
      } catch (Exception ex) { ApplicationLogger.Instance.Log("User Clicked No GPS Session for [" + (infoPanel.AGM == null ? "NULL" : infoPanel.AGM.AGMName) + "]: " + ex.Message, ApplicationLogger.Severity.Error); }
    }

    /// <summary>
    /// Only logs, because the polling threads already refresh the information.
    /// </summary>
    private void infoPane_UserClickedRefresh(Panel_AGMInfo infoPanel) {
      ApplicationLogger.Instance.Log("User-controlled refresh not required -- information is polled by default.", ApplicationLogger.Severity.Info);
    }

    public void StopPolling() { 
      _StopExistingAGMPollingThreads(); 
    }

    /// <summary>
    /// True while any thread from the last start is alive.
    /// </summary>
    public bool AreThreadsStillRunning() {
      foreach (Thread thread in _threadList) { 
        if (thread.IsAlive) return true; 
      }
      return false;
    }

    public bool StillPolling { set { _stillPolling = value; } }

    /// <summary>
    /// Each cycle sends six requests in a fixed order: battery, current time, GPS state, GPS fix,
    /// INAND, then RTC time. A failed send is only logged, and the remaining requests are still
    /// sent.
    /// </summary>
    protected void _PollAGMInfo(object agmObject) {
      AGMInfo agm = (AGMInfo)agmObject;
      while (_stillPolling) {
        // Without a manager nothing is sent. The thread sleeps 100 ms and checks again, and the
        // flag still ends the loop.
        if (_agmMgr == null) {
          ApplicationLogger.Instance.Log(agm.AGMName + ": No AGM Manager. Cannot poll AGM", ApplicationLogger.Severity.Info);
          Thread.Sleep(100);
          continue;
        }

        try {
          GetState cmd;

          // Update Battery
          cmd = new GetState(GetState.STATES.BATTERY);
          if (!_agmMgr.SendCommand(agm, cmd.Sentence, false)) ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to request BATTERY state.");

          // Update Time
          GETCURRENTTIME get_time = new GETCURRENTTIME();
          if (!_agmMgr.SendCommand(agm, get_time.Sentence, false)) ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to request time since last GPS Fix setting.");

          // GPS State
          cmd = new GetState(GetState.STATES.GPS);
          if (!_agmMgr.SendCommand(agm, cmd.Sentence, false)) ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to request GPS State.");

          // GPS Fix
          cmd = new GetState(GetState.STATES.GPSFIX);
          if (!_agmMgr.SendCommand(agm, cmd.Sentence, false)) ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to request GPS Fix Information.");

          // INAND State
          cmd = new GetState(GetState.STATES.INAND);
          if (!_agmMgr.SendCommand(agm, cmd.Sentence, false)) ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to request INAND State.");

          // RTC
          cmd = new GetState(GetState.STATES.RTCTIME);
          if (!_agmMgr.SendCommand(agm, cmd.Sentence, false)) ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to request RTCTIME State.");

        } catch (Exception ex) {
          string agm_name = "Unknown AGM";
          if (agm != null) agm_name = agm.AGMName;

          ApplicationLogger.Instance.Log(agm_name + ": Polling AGM Thread failed: " + ex.Message + ": " + ex.StackTrace, ApplicationLogger.Severity.Error);
        }

        int i = 0;
        // Fifty 100 ms sleeps give a 5000 ms pause. Checking the flag before each sleep lets a
        // stop take effect within about 100 ms.
        for (i = 0; i < 5000; i += 100) {
          if (!_stillPolling) { break; }
          Thread.Sleep(100);
        }
        // Forces a full garbage collection once per cycle, on each polling thread.
        GC.Collect();
      }
    }

    /// <summary>
    /// Clears the flag, then spins on the calling thread until no thread is alive. A thread in the
    /// middle of sending may hold this up for its remaining sends.
    /// </summary>
    protected void _StopExistingAGMPollingThreads() {
      StillPolling = false;

      // Wait for them all to die
      bool someoneStillRunning = true;
      while (someoneStillRunning) {
        someoneStillRunning = false;
        foreach (Thread thread in _threadList) { if (thread.IsAlive) { someoneStillRunning = true; break; } }
      }
      _threadList.Clear();
    }

    protected void _StartAGMPollingThreads() {
      // The flag is set before any thread starts, so new threads do not see a stale false and exit
      // at once.
      StillPolling = true;
      foreach (AGMInfo agm in AGMList) {
        Thread thread = new Thread(new ParameterizedThreadStart(_PollAGMInfo));
        // Background threads do not keep the process alive if polling is never stopped.
        thread.IsBackground = true;
        thread.Name = agm.AGMName + ": Polling For Info";
        _threadList.Add(thread);
        thread.Start(agm);
      }
    }
  }
}
