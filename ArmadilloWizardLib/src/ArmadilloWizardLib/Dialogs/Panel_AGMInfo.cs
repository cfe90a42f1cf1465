/*
 * Shows the status and settings of one AGMInfo in a tree of labelled nodes, alongside a battery
 * gauge, an LED state panel and a pass-count label. The leaf nodes are fields built once;
 * _CreateTreeViewNodes arranges them into group nodes, adding some groups only for authenticated
 * users, and runs again whenever that flag changes. Assigning AGM subscribes to its AGMInfoChanged
 * event, and both the setter and that handler call _UpdateValues to rewrite node texts and
 * _UpdateNodeHighlights to colour the disk group when free space is low. Both update methods move
 * themselves onto the GUI thread with Invoke. Selecting the position node opens a map, while the
 * No GPS Session node and the Refresh button only raise events for the owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ArmadilloWizardLib.Comm;
using NMEAToolkit.Response;
using GarlaRo.Themes;
using Infragistics.Win.UltraWinTree;
using WelreRex.Logging;
using GarlaRo;

namespace ArmadilloWizardLib.Dialogs
{
  public partial class Panel_AGMInfo : UserControl
  {
    /// <summary>
    /// Used with Invoke to re-run _UpdateValues and _UpdateNodeHighlights on the GUI thread.
    /// </summary>
    public delegate void EmptyInvoke();
    /// <summary>
    /// Signature of both public events; the panel passes itself so one handler can serve several
    /// panels and tell which one raised the event.
    /// </summary>
    public delegate void InfoPanelEvent(Panel_AGMInfo infoPanel);

    /// <summary>
    /// Decides whether the geophone trigger, Factory ID, gain, behavior and states nodes appear in
    /// the tree; the constructor also uses it to show or hide the Refresh button.
    /// </summary>
    private bool _isAuthenticated;
    /// <summary>
    /// The AGM being displayed; it may be null, and both update methods then return without
    /// touching the tree.
    /// </summary>
    protected AGMInfo _agm;

    /// <summary>
    /// A fraction of the disk left free, not a percentage: with 0.5, the disk nodes are highlighted
    /// once half the disk or less remains.
    /// </summary>
    private double _lowDiskSpaceThresholdPercentage = 0.5d;

    /// <summary>
    /// Each leaf node is created once, with a key as its first argument and an "Unknown"
    /// placeholder text as its second; every rebuild re-parents these same instances, so their
    /// texts survive a rebuild.
    /// </summary>
    protected UltraTreeNode _nodeFirmwareVersion = new UltraTreeNode("Firmware Version", "Firmware: Unknown");
    protected UltraTreeNode _nodeBootloaderVersion = new UltraTreeNode("Bootloader Version", "Bootloader: Unknown");
    protected UltraTreeNode _nodeHardwareVersion = new UltraTreeNode("Hardware Version", "Hardware: Unknown");
    protected UltraTreeNode _nodeFactoryID = new UltraTreeNode("Factory ID", "Factory ID: Unknown");
    protected UltraTreeNode _nodeCurrentJob = new UltraTreeNode("Job Name", "Current Job: Unknown");
    protected UltraTreeNode _nodeTimeOffset = new UltraTreeNode("Time Offset", "Time Offset: Unknown");

    /// <summary>
    /// The GPS group is kept as a field, unlike most group nodes, because _UpdateValues adds the
    /// extra GPS children to it after the tree has been built.
    /// </summary>
    protected UltraTreeNode _nodeGPSInformation = new UltraTreeNode("GPS");
    protected UltraTreeNode _nodeGPSState = new UltraTreeNode("GPS State", "State: Unknown");
    protected UltraTreeNode _nodeGPSTimeSinceLastFix = new UltraTreeNode("GPS Time Since Last Fix", "Time Since Last Fix: Unknown");
    protected UltraTreeNode _nodeGPSPosition = new UltraTreeNode("GPS Position", "Position: Unknown");
    protected UltraTreeNode _nodeGPSHDOP = new UltraTreeNode("GPS HDOP", "HDOP: Unknown");
    protected UltraTreeNode _nodeGPSNumberOfSatellites = new UltraTreeNode("GPS Number of Satellites", "Number of Satellites: Unknown");
    protected UltraTreeNode _nodeGPSQuality = new UltraTreeNode("GPS Quality", "Quality: Unknown");
    protected UltraTreeNode _nodeGPSElevation = new UltraTreeNode("GPS Elevation", "Elevation: Unknown");

    /// <summary>
    /// This initial Disk group is replaced on every rebuild, so _UpdateNodeHighlights always
    /// colours whichever instance is currently in the tree.
    /// </summary>
    protected UltraTreeNode _nodeDiskInformation = new UltraTreeNode("Disk");
    protected UltraTreeNode _nodeDiskSpace = new UltraTreeNode("Disk Space", "Used: Unknown");

    protected UltraTreeNode _nodeTriggerOnMFL = new UltraTreeNode("MFL Trigger", "Trigger on MFL: Unknown");
    protected UltraTreeNode _nodeTriggerOnAntennaH = new UltraTreeNode("22 Hz Trigger H", "Trigger on 22 Hz (Horizontal): Unknown");
    protected UltraTreeNode _nodeTriggerOnAntennaV = new UltraTreeNode("22 Hz Trigger V", "Trigger on 22 Hz (Vertical): Unknown");
    protected UltraTreeNode _nodeTriggerOnAntennaE = new UltraTreeNode("22 Hz Trigger E", "Trigger on 22 Hz (External): Unknown");
    protected UltraTreeNode _nodeTriggerOnGeo = new UltraTreeNode("Geophone Trigger", "Trigger on Geophone: No");

    protected UltraTreeNode _nodeGeoIGain = new UltraTreeNode("Geo I Gain", "Geophone (Internal) Gain: Unknown");
    protected UltraTreeNode _nodeGeoEGain = new UltraTreeNode("Geo E Gain", "Geophone (External) Gain: Unknown");
    protected UltraTreeNode _nodeAntHGain = new UltraTreeNode("Ant H Gain", "Antenna (Horizontal) Gain/Threshold: Unknown");
    protected UltraTreeNode _nodeAntVGain = new UltraTreeNode("Ant V Gain", "Antenna (Vertical) Gain/Threshold: Unknown");
    protected UltraTreeNode _nodeAntEGain = new UltraTreeNode("Ant E Gain", "Antenna (External) Gain/Threshold: Unknown");
    protected UltraTreeNode _nodeCutOffFrequency = new UltraTreeNode("Cutoff Frequency", "Cutoff Frequency: Unknown");

    protected UltraTreeNode _nodeBatteryVoltage = new UltraTreeNode("Battery Voltage", "Voltage: Unknown");

    protected UltraTreeNode _nodeWakeUpAlarmSet = new UltraTreeNode("Wake Up Alarm Set", "Wake Up Alarm Set: Unknown");
    protected UltraTreeNode _nodeWakeUpAlarmTime = new UltraTreeNode("Wake Up Alarm Time", "Wake Up Time: Unknown");

    protected UltraTreeNode _nodeMonitorImmediatelyOnStartup = new UltraTreeNode("Monitor Immediately", "Monitor Immediately on Startup: Unknown");
    protected UltraTreeNode _nodeMonitorMainTask = new UltraTreeNode("Monitor Main Task", "Monitor Main Task: Unknown");
    protected UltraTreeNode _nodeAutoMonitorDelay = new UltraTreeNode("Auto Monitor Delay", "Auto Monitor Delay: Unknown");
    protected UltraTreeNode _nodeRequireValidGPSToMonitor = new UltraTreeNode("Require Valid GPS to Monitor", "Require Valid GPS to Monitor: Unknown");
    protected UltraTreeNode _nodeRTCStaleTime = new UltraTreeNode("RTC Stale After", "RTC Time Stale After: Unknown");
    protected UltraTreeNode _nodeRTCTooStaleTime = new UltraTreeNode("RTC Too Stale After", "RTC Time Too Stale After: Unknown");
    protected UltraTreeNode _nodeGPSKeepTryingTime = new UltraTreeNode("GPS Keep Trying Time", "Try to Get GPS For: Unknown");
    protected UltraTreeNode _nodeGPSKeepTryingInterval = new UltraTreeNode("GPS Keep Trying Interval", "Delay Between GPS Fix Attempts: Unknown");
    protected UltraTreeNode _nodeTurnBluetoothOff = new UltraTreeNode("Turn Bluetooth Off", "Turn Bluetooth Off While Monitoring: Unknown");
    protected UltraTreeNode _nodeTurnBluetoothOffDelay = new UltraTreeNode("Turn Bluetooth Off Delay", "Delay Before Turning Bluetooth Off: Unknown");

    protected UltraTreeNode _nodeNoGPSSession = new UltraTreeNode("No GPS Session", "No GPS Session: Unknown");
    protected UltraTreeNode _nodeRTCStaleOnAlert = new UltraTreeNode("RTC Stale Alert", "RTC Stale Alert: Unknown");

    protected UltraTreeNode _nodeSecondsSinceFix = new UltraTreeNode("Seconds Since Fix", "# Seconds Since Last Fix: Unknown");
    protected UltraTreeNode _nodePastFails = new UltraTreeNode("Total RTC Sync Failures", "Total RTC Sync Failures: Unknown");
    protected UltraTreeNode _nodeCurrentFails = new UltraTreeNode("Current RTC Sync Failures", "Current RTC Sync Failures: Unknown");

    /// <summary>
    /// Raised when the No GPS Session node is selected; the panel takes no other action of its own
    /// for that node.
    /// </summary>
    public event InfoPanelEvent UserClickedNoGPSSession;
    public event InfoPanelEvent UserClickedRefresh;

    public Panel_AGMInfo(bool isAuthenticated)
    {
      // Must run first, because _CreateTreeViewNodes adds nodes to tree_Info, which exists only
      // once the designer code has run.
      InitializeComponent();

      _isAuthenticated = isAuthenticated;

      // At this point _agm is still null, so the extra GPS nodes are left out; _UpdateValues adds
      // them once an AGM with new enough firmware is assigned.
      _CreateTreeViewNodes();

      // Copy colors from theme manager
      ApplicationThemeManager themeManager = ThemeManagerFactory.GetApplicationThemeManager();
      // Only the position node and the No GPS Session node get this link styling, matching the two
      // nodes that tree_Info_AfterSelect responds to.
      this._nodeGPSPosition.Override.NodeAppearance.FontData.Underline = Infragistics.Win.DefaultableBoolean.True;
      this._nodeGPSPosition.Override.NodeAppearance.ForeColor = themeManager.CurrentTheme.LinkColor;
      this._nodeGPSPosition.Override.NodeAppearance.Cursor = Cursors.Hand;

      this._nodeNoGPSSession.Override.NodeAppearance.FontData.Underline = Infragistics.Win.DefaultableBoolean.True;
      this._nodeNoGPSSession.Override.NodeAppearance.ForeColor = themeManager.CurrentTheme.LinkColor;
      this._nodeNoGPSSession.Override.NodeAppearance.Cursor = Cursors.Hand;

      // Evaluated only here; the IsAuthenticatedUser setter later rebuilds the tree but does not
      // change the visibility of this button.
      button_RefreshInfo.Visible = isAuthenticated;

    }

    /// <summary>
    /// Write-only; setting it rebuilds the tree at once, so nodes meant for authenticated users
    /// appear or disappear without a new AGM being assigned.
    /// </summary>
    public bool IsAuthenticatedUser
    {
      set
      {
        _isAuthenticated = value;
        _CreateTreeViewNodes();
      }
    }

    /// <summary>
    /// Write-only; re-runs the highlight check so a new threshold takes effect without waiting for
    /// the next AGM change.
    /// </summary>
    public double LowDiskSpaceThresholdPercentage
    {
      set
      {
        _lowDiskSpaceThresholdPercentage = value;
        _UpdateNodeHighlights();
      }
    }

    protected void _CreateTreeViewNodes()
    {
      // A rebuild starts from an empty tree, so no group is added twice and no node keeps its old
      // parent.
      foreach (UltraTreeNode groupNode in this.tree_Info.Nodes)
      {
        groupNode.Nodes.Clear();
      }
      // The groups are emptied before the tree itself, so the persistent leaf and GPS nodes are
      // detached from their groups and not only from the tree.
      this.tree_Info.Nodes.Clear();

      // Versions
      UltraTreeNode versionsNode = new UltraTreeNode("Versions");
      // The order in which groups and children are added here is the order in which they are
      // displayed.
      versionsNode.Nodes.Add(this._nodeFirmwareVersion);
      versionsNode.Nodes.Add(this._nodeBootloaderVersion);
      versionsNode.Nodes.Add(this._nodeHardwareVersion);
      this.tree_Info.Nodes.Add(versionsNode);

      // Battery Node
      UltraTreeNode nodeBattery = new UltraTreeNode("Battery");
      nodeBattery.Nodes.Add(this._nodeBatteryVoltage);
      this.tree_Info.Nodes.Add(nodeBattery);

      // Job Node
      {
        UltraTreeNode nodeJob = new UltraTreeNode("Job");
        nodeJob.Nodes.Add(this._nodeCurrentJob);
        nodeJob.Nodes.Add(this._nodeTimeOffset);
        this.tree_Info.Nodes.Add(nodeJob);
      }

      // GPS Node
      this._nodeGPSInformation.Nodes.Add(this._nodeGPSState);
      this._nodeGPSInformation.Nodes.Add(this._nodeGPSTimeSinceLastFix);

      // GPS info only available with newer AGMs
      if (_agm != null && HM_Util.IsVersionNewerThan(_agm.FirmwareVersion, "3.9.2.9"))
      {
        // Added only when a known AGM has firmware newer than the version in the check; otherwise
        // _UpdateValues adds them later, guarded by Contains.
        this._nodeGPSInformation.Nodes.Add(this._nodeGPSPosition);
        this._nodeGPSInformation.Nodes.Add(this._nodeGPSHDOP);
        this._nodeGPSInformation.Nodes.Add(this._nodeGPSNumberOfSatellites);
        this._nodeGPSInformation.Nodes.Add(this._nodeGPSQuality);
        this._nodeGPSInformation.Nodes.Add(this._nodeGPSElevation);
      }

      this.tree_Info.Nodes.Add(this._nodeGPSInformation);

      // Disk Node
      this._nodeDiskInformation = new UltraTreeNode("Disk");
      // Disk Space is attached to the fresh Disk group; any highlight on the old group instance is
      // lost until _UpdateNodeHighlights runs again.
      this._nodeDiskInformation.Nodes.Add(this._nodeDiskSpace);
      this.tree_Info.Nodes.Add(this._nodeDiskInformation);

      // Triggers Node
      UltraTreeNode nodeTriggers = new UltraTreeNode("Trigger Settings");
      nodeTriggers.Nodes.Add(this._nodeTriggerOnMFL);
      nodeTriggers.Nodes.Add(this._nodeTriggerOnAntennaH);
      nodeTriggers.Nodes.Add(this._nodeTriggerOnAntennaV);
      nodeTriggers.Nodes.Add(this._nodeTriggerOnAntennaE);
      if (this._isAuthenticated)
      {
        // The geophone trigger line is shown to authenticated users only.
        nodeTriggers.Nodes.Add(this._nodeTriggerOnGeo);
      }
      this.tree_Info.Nodes.Add(nodeTriggers);

      // Hibernation Node
      UltraTreeNode nodeHibernation = new UltraTreeNode("Hibernation");
      nodeHibernation.Nodes.Add(this._nodeWakeUpAlarmSet);
      nodeHibernation.Nodes.Add(this._nodeWakeUpAlarmTime);
      this.tree_Info.Nodes.Add(nodeHibernation);

      // The gain, behavior and states groups are built only for authenticated users, which is why
      // their leaf nodes can go unseen even though _UpdateValues always sets their texts.
      if (this._isAuthenticated)
      {
        // Gain Node
        UltraTreeNode nodeGains = new UltraTreeNode("Gain / Threshold Values");
        nodeGains.Nodes.Add(this._nodeCutOffFrequency);
        nodeGains.Nodes.Add(this._nodeGeoIGain);
        nodeGains.Nodes.Add(this._nodeGeoEGain);
        nodeGains.Nodes.Add(this._nodeAntHGain);
        nodeGains.Nodes.Add(this._nodeAntVGain);
        nodeGains.Nodes.Add(this._nodeAntEGain);
        this.tree_Info.Nodes.Add(nodeGains);

        // Behavior Node
        UltraTreeNode nodeBehavior = new UltraTreeNode("Behavior");
        nodeBehavior.Nodes.Add(this._nodeMonitorImmediatelyOnStartup);
        nodeBehavior.Nodes.Add(this._nodeMonitorMainTask);
        nodeBehavior.Nodes.Add(this._nodeAutoMonitorDelay);
        nodeBehavior.Nodes.Add(this._nodeRequireValidGPSToMonitor);
        nodeBehavior.Nodes.Add(this._nodeRTCStaleTime);
        nodeBehavior.Nodes.Add(this._nodeRTCTooStaleTime);
        nodeBehavior.Nodes.Add(this._nodeGPSKeepTryingTime);
        nodeBehavior.Nodes.Add(this._nodeGPSKeepTryingInterval);
        nodeBehavior.Nodes.Add(this._nodeTurnBluetoothOff);
        nodeBehavior.Nodes.Add(this._nodeTurnBluetoothOffDelay);
        this.tree_Info.Nodes.Add(nodeBehavior);

        // States Node
        UltraTreeNode nodeStates = new UltraTreeNode("States");
        nodeStates.Nodes.Add(this._nodeNoGPSSession);
        nodeStates.Nodes.Add(this._nodeRTCStaleOnAlert);
        nodeStates.Nodes.Add(this._nodeSecondsSinceFix);
        nodeStates.Nodes.Add(this._nodePastFails);
        nodeStates.Nodes.Add(this._nodeCurrentFails);
        this.tree_Info.Nodes.Add(nodeStates);

        // Appended after the states group is built, so Factory ID shows as the last entry under
        // Versions, and only for authenticated users.
        versionsNode.Nodes.Add(this._nodeFactoryID);
      }
    }

    public AGMInfo AGM
    {
      get
      {
        return this._agm;
      }
      set
      {
        // Detaching from the previous AGM first stops its change events from overwriting this
        // panel after the switch.
        if(this._agm != null)
        {
          this._agm.AGMInfoChanged -= OnAGMInfoChanged;
        }
        this._agm = value;

        if (this._agm != null)
        {
          this._agm.AGMInfoChanged += OnAGMInfoChanged;
        }

        // Setting null detaches the old AGM, but both update calls return early, so the tree keeps
        // showing the previous AGM's texts.
        this._UpdateValues();
        this._UpdateNodeHighlights();
      }
    }

    /// <summary>
    /// This is the AGMInfoChanged handler and may be raised off the GUI thread. _UpdateValues
    /// and _UpdateNodeHighlights marshal themselves to the GUI thread.
    /// </summary>
    public void OnAGMInfoChanged(object sender)
    {
      this._UpdateValues();
      this._UpdateNodeHighlights();
    }

    /// <summary>
    /// Rewrites every node text from _agm; an empty string, zero or negative value is mostly shown
    /// as "Unknown" rather than as the raw value.
    /// </summary>
    private void _UpdateValues()
    {
      try
      {
        // Ensure this operation is performed on the GUI thread
        if (this.InvokeRequired)
        {
          // Invoke blocks until the GUI thread has run this method again, and the return stops the
          // background call from touching controls.
          this.Invoke(new EmptyInvoke(this._UpdateValues));
          return;
        }

        if (_agm == null)
        {
          return;
        }

        #region Versions

        // An empty version string leaves the node as it was, either the placeholder or the last
        // known value, instead of blanking it.
        if (_agm.FirmwareVersion != "")
        {
          this._nodeFirmwareVersion.Text = "Firmware: " + _agm.FirmwareVersion;
        }
        if (_agm.BootLoaderVersion != "")
        {
          this._nodeBootloaderVersion.Text = "Bootloader: " + _agm.BootLoaderVersion;
        }
        if (_agm.Hardware != "")
        {
          _nodeHardwareVersion.Text = "Hardware: " + _agm.Hardware;
        }

        if (_agm.FactoryID != "")
        {
          _nodeFactoryID.Text = "Factory ID: " + _agm.FactoryID;
        }

        // Total disk size
        string diskSizeString;
        // Thresholds are strict, so exactly 1024 bytes shows as "1024 b"; a size of 3,145,728
        // exceeds 1,048,576 and is shown as "3 MB".
        if(_agm.DiskSize > 1024 * 1024)
        {
          diskSizeString = (_agm.DiskSize / (1024 * 1024)).ToString() + " MB";
        }
        else if(_agm.DiskSize > 1024)
        {
          diskSizeString = (_agm.DiskSize / 1024).ToString() + " kB";
        }
        else
        {
          diskSizeString = _agm.DiskSize.ToString() + " b";
        }

        // disk space used
        string diskSpaceUsedString;
        // Space used is the size minus what remains; with size 3,145,728 and 1,048,576 remaining,
        // used is 2,097,152 and shows as "2 MB".
        if (_agm.DiskSize - _agm.DiskSpaceRemaining > 1024 * 1024)
        {
          diskSpaceUsedString = ((_agm.DiskSize - _agm.DiskSpaceRemaining) / (1024 * 1024)).ToString() + " MB";
        }
        else if (_agm.DiskSize - _agm.DiskSpaceRemaining > 1024)
        {
          diskSpaceUsedString = ((_agm.DiskSize - _agm.DiskSpaceRemaining) / 1024).ToString() + " kB";
        }
        else
        {
          diskSpaceUsedString = (_agm.DiskSize - _agm.DiskSpaceRemaining).ToString() + " b";
        }

        // Percentage remaining
        string diskString = diskSpaceUsedString + " / " + diskSizeString + " (~ ";
        // The same example gives 1,048,576 / 3,145,728 ≈ 0.333, which "{0:P}" formats as about
        // 33.33 % under an English culture; a size of zero with nothing remaining gives 0/0, which
        // is NaN.
        double percentRemaining = ((double)_agm.DiskSpaceRemaining) / ((double)_agm.DiskSize);
        diskString += String.Format("{0:P}", percentRemaining);            
        diskString += " remaining)";
        this._nodeDiskSpace.Text = "Used: " + diskString;

        this._nodeCurrentJob.Text = "Current Job: ";
        // An empty job name is treated as unknown.
        this._nodeCurrentJob.Text += (_agm.JobName == "" ? "Unknown" : _agm.JobName);
        this._nodeTimeOffset.Text = "Time Offset: ";
        // double.MinValue marks an unknown offset; the same marker is checked again when the
        // wake-up time is adjusted.
        this._nodeTimeOffset.Text += (_agm.TimeOffset == double.MinValue ? "Unknown" : _agm.TimeOffset.ToString());

        #endregion

        #region GPS

        this._nodeGPSState.Text = "State: ";
        this._nodeGPSState.Text += (_agm.GPSState == "" ? "Unknown" : _agm.GPSState);

        this._nodeGPSTimeSinceLastFix.Text = "Time Since Last Fix: ";
        // A span of exactly zero seconds counts as no fix information.
        if (_agm.TimeSinceLastGPSFix.TotalSeconds == 0)
        {
          this._nodeGPSTimeSinceLastFix.Text += "Unknown";
        }
        else
        {
          TimeSpan span = _agm.TimeSinceLastGPSFix;
          // Days, hours and minutes are peeled off in turn: 1 day 2:30:45 gives 1 day, leaving
          // 2:30:45, then 2 hours, leaving 0:30:45, then 30 minutes, so the text becomes "1 days,
          // 2 hr, 30 min"; seconds are dropped.
          int numDays = (int)span.TotalDays;
          span = span.Subtract(new TimeSpan(numDays, 0, 0, 0));

          int numHours = (int)span.TotalHours;
          span = span.Subtract(new TimeSpan(numHours, 0, 0));

          int numMinutes = (int)span.TotalMinutes;

          string timeString = "";
          if (numDays > 0)
          {
            timeString = timeString + numDays.ToString() + " days";
          }
          // Hours are always written, even when zero, so a span of 45 minutes reads "0 hr, 45
          // min".
          timeString = timeString + (timeString.Length > 0 ? ", " : "") + numHours.ToString() + " hr";
          timeString = timeString + (timeString.Length > 0 ? ", " : "") + numMinutes.ToString() + " min";

          this._nodeGPSTimeSinceLastFix.Text += timeString;
        }

        // Checked on every update because the firmware version may only be known after the tree
        // was built.
        if (HM_Util.IsVersionNewerThan(_agm.FirmwareVersion, "3.9.2.9"))
        {
          // Testing one node stands for all five, since they are always added together; this keeps
          // repeated updates from adding duplicates.
          if (!this._nodeGPSInformation.Nodes.Contains(this._nodeGPSPosition))
          {
            this._nodeGPSInformation.Nodes.Add(this._nodeGPSPosition);
            this._nodeGPSInformation.Nodes.Add(this._nodeGPSHDOP);
            this._nodeGPSInformation.Nodes.Add(this._nodeGPSNumberOfSatellites);
            this._nodeGPSInformation.Nodes.Add(this._nodeGPSQuality);
            this._nodeGPSInformation.Nodes.Add(this._nodeGPSElevation);
          }

          this._nodeGPSPosition.Text = "Position: ";
          // A latitude of exactly zero is taken as no position; longitude is not checked.
          if (_agm.GPSInfo.Latitude == 0)
          {
            this._nodeGPSPosition.Text += "Unknown";
          }
          else
          {
            this._nodeGPSPosition.Text += _agm.GPSInfo.Latitude.ToString("0.000") + ", " + _agm.GPSInfo.Longitude.ToString("0.000");
          }

          this._nodeGPSHDOP.Text = "HDOP: ";
          this._nodeGPSHDOP.Text += (_agm.GPSInfo.HDOP == 0 ? "Unknown" : _agm.GPSInfo.HDOP.ToString());

          this._nodeGPSNumberOfSatellites.Text = "Number of Satellites: ";
          this._nodeGPSNumberOfSatellites.Text += (_agm.GPSInfo.NumberOfSatellites == 0 ? "Unknown" : _agm.GPSInfo.NumberOfSatellites.ToString());

          this._nodeGPSQuality.Text = "Quality: ";
          // The quality enum name is shown with underscores turned into spaces and with no
          // "Unknown" substitution.
          this._nodeGPSQuality.Text += (_agm.GPSInfo.Quality.ToString().Replace("_", " "));

          this._nodeGPSElevation.Text = "Elevation: ";
          // The raw elevation is divided by 1000 for display, so 123456 shows as "123.456 m"; zero
          // counts as unknown.
          this._nodeGPSElevation.Text += (_agm.GPSInfo.Elevation == 0 ? "Unknown" : (_agm.GPSInfo.Elevation / 1000.0).ToString("0.000") + " m");
        }

        this._nodeBatteryVoltage.Text = "Voltage: " + String.Format("{0} V", this._agm.BatteryVoltage);
        // Calculate and update battery percentage (minimum voltage = 14.60V; full voltage = 16.8)
        double minVoltage = 14.6d;
        double fullVoltage = 16.8d;
        double voltageRange = fullVoltage - minVoltage;
        // Maps 14.6 V to 0 and 16.8 V to 1, so 15.7 V gives 1.1 / 2.2 = 0.5; voltages outside that
        // range give values below 0 or above 1, which are passed to the gauge unchanged.
        double chargePercent = (AGM.BatteryVoltage - minVoltage) / voltageRange;
        this.BatteryState.CurrentChargePercentage = chargePercent;

        // A negative pass count leaves the label showing its last value, although the LED panel
        // below still receives the raw count.
        if (_agm.NumberOfPasses >= 0)
        {
          this.Label_NumberOfPasses.Text = _agm.NumberOfPasses.ToString();
        }

        // Update LEDs
        this.LedPanel_AGMState.PassCount = this._agm.NumberOfPasses;

        // Six device states map one-to-one onto LED states; any other value is logged with the AGM
        // name and shown as Unknown.
        switch (this._agm.AGMState)
        {
          case AGMSTATE.AGMSTATEENUM.CHARGING:
            this.LedPanel_AGMState.State = LEDPanel_AGMState.AGMState.Charging;
            break;

          case AGMSTATE.AGMSTATEENUM.LEVELING:
            this.LedPanel_AGMState.State = LEDPanel_AGMState.AGMState.Levelling;
            break;

          case AGMSTATE.AGMSTATEENUM.MONITORING:
            this.LedPanel_AGMState.State = LEDPanel_AGMState.AGMState.Monitoring;
            break;

          case AGMSTATE.AGMSTATEENUM.READY:
            this.LedPanel_AGMState.State = LEDPanel_AGMState.AGMState.Ready;
            break;

          case AGMSTATE.AGMSTATEENUM.SYNCING:
            this.LedPanel_AGMState.State = LEDPanel_AGMState.AGMState.Syncing;
            break;

          case AGMSTATE.AGMSTATEENUM.TRIGGERING:
            this.LedPanel_AGMState.State = LEDPanel_AGMState.AGMState.Triggering;
            break;

          default:
            ApplicationLogger logger = ApplicationLogger.Instance;
            logger.Log(this._agm.AGMName + ": Unknown AGM State: " + this._agm.AGMState.ToString());
            this.LedPanel_AGMState.State = LEDPanel_AGMState.AGMState.Unknown;
            break;
        }

        #endregion

        #region Triggers

        this._nodeTriggerOnMFL.Text = "Trigger on MFL: " + (this.AGM.TriggersOnMFL ? "Yes" : "No");
        this._nodeTriggerOnAntennaH.Text = "Trigger on 22 Hz (Horizontal): " + (this.AGM.TriggersOnAntennaH ? "Yes" : "No");
        this._nodeTriggerOnAntennaV.Text = "Trigger on 22 Hz (Vertical): " + (this.AGM.TriggersOnAntennaV ? "Yes" : "No");
        this._nodeTriggerOnAntennaE.Text = "Trigger on 22 Hz (External): " + (this.AGM.TriggersOnAntennaE ? "Yes" : "No");
        this._nodeWakeUpAlarmSet.Text = "Wake Up Alarm Set: " + (this.AGM.WakeUpAlarmSet ? "Yes" : "No");
        // The time is shown only when the alarm is set, with DateTime.MinValue treated as an
        // unknown time.
        if(this.AGM.WakeUpAlarmSet)
        {
          if(this.AGM.WakeUpTime == DateTime.MinValue)
          {
            this._nodeWakeUpAlarmTime.Text = "Wake Up Time: Unknown";
          }
          else
          {
            // Adjust wake up time by local time offset; an unknown offset leaves it unadjusted.
            DateTime wakeUpTime = (this.AGM.TimeOffset == double.MinValue ? this.AGM.WakeUpTime : this.AGM.WakeUpTime.AddHours(this.AGM.TimeOffset)); 
            // The format gives an abbreviated month name, day, year and a 24-hour time with
            // seconds.
            this._nodeWakeUpAlarmTime.Text = "Wake Up Time: " + wakeUpTime.ToString("MMM dd, yyyy - HH:mm:ss");
          }
        }
        else
        {
          this._nodeWakeUpAlarmTime.Text = "Wake Up Time: None";
        }

        #endregion

        #region Gains

        this._nodeGeoIGain.Text = "Geophone (Internal) Gain: " + AGM.GeoIntGain.ToString();
        this._nodeGeoEGain.Text = "Geophone (External) Gain: " + AGM.GeoExtGain.ToString();
        this._nodeAntHGain.Text = "Antenna (Horizontal) Gain/Threshold: " + AGM.AntHGain.ToString() + " / " + AGM.AntHThreshold.ToString();
        this._nodeAntVGain.Text = "Antenna (Vertical) Gain/Threshold: " + AGM.AntVGain.ToString() + " / " + AGM.AntVThreshold.ToString();
        this._nodeAntEGain.Text = "Antenna (External) Gain/Threshold: " + AGM.AntEGain.ToString() + " / " + AGM.AntEThreshold.ToString();
        // A negative cutoff frequency stands for unknown; gains and thresholds above are printed
        // as they are, with no such check.
        this._nodeCutOffFrequency.Text = "Cutoff Frequency: " + (AGM.CutOffFrequency < 0 ? "Unknown" : AGM.CutOffFrequency.ToString() + " Hz");

        #endregion

        #region Behavior

        // In this group a negative number means unknown; all of these delays are shown with an "s"
        // for seconds.
        this._nodeAutoMonitorDelay.Text = "Auto Monitor Delay: " + (AGM.AutoMonitorDelay < 0 ? "Unknown" : AGM.AutoMonitorDelay.ToString() + " s");
        this._nodeMonitorImmediatelyOnStartup.Text = "Monitor Immediately on Startup: " + (AGM.MonitorImmediatelyOnStartup ? "Yes" : "No");
        this._nodeMonitorMainTask.Text = "Monitor Main Task: " + (AGM.MonitorMainTask ? "Yes" : "No");
        this._nodeRequireValidGPSToMonitor.Text = "Require Valid GPS to Monitor: " + (AGM.RequireValidGPSToMonitor ? "Yes" : "No");
        this._nodeRTCStaleTime.Text = "RTC Time Stale After: " + (AGM.RTCStaleTime < 0 ? "Unknown" : AGM.RTCStaleTime.ToString() + " s");
        this._nodeRTCTooStaleTime.Text = "RTC Time Too Stale After: " + (AGM.RTCTooStale < 0 ? "Unknown" : AGM.RTCTooStale.ToString() + " s");
        this._nodeGPSKeepTryingTime.Text = "Try to Get GPS For: " + (AGM.GPSKeepTryingTime < 0 ? "Unknown" : AGM.GPSKeepTryingTime.ToString() + " s");
        this._nodeGPSKeepTryingInterval.Text = "Delay Between GPS Fix Attempts: " + (AGM.GPSKeepTryingInterval < 0 ? "Unknown" : AGM.GPSKeepTryingInterval.ToString() + " s");
        this._nodeTurnBluetoothOff.Text = "Turn Bluetooth Off While Monitoring: " + (AGM.TurnBluetoothOffWhenMonitoring ? "Yes" : "No");
        this._nodeTurnBluetoothOffDelay.Text = "Delay Before Turning Bluetooth Off: " + (AGM.TurnBluetoothOffDelay < 0 ? "Unknown" : AGM.TurnBluetoothOffDelay.ToString() + " s");

        #endregion

        #region States

        // This node uses On/Off where the others use Yes/No, and it is the node that raises
        // UserClickedNoGPSSession when selected.
        this._nodeNoGPSSession.Text = "No GPS Session: " + (AGM.NoGPSSession ? "On" : "Off");
        this._nodeRTCStaleOnAlert.Text = "RTC Stale Alert: " + (AGM.RTCStaleOnAlert ? "Yes" : "No");

        // Negative counters are shown as unknown, as in the behavior group.
        this._nodeSecondsSinceFix.Text = "# Seconds Since Last Fix: " + (AGM.SecondsSinceLastRTCSync < 0 ? "Unknown" : AGM.SecondsSinceLastRTCSync.ToString());
        this._nodePastFails.Text = "Total RTC Sync Failures: " + (AGM.PastFails < 0 ? "Unknown" : AGM.PastFails.ToString());
        this._nodeCurrentFails.Text = "Current RTC Sync Failures: " + (AGM.CurrentFails < 0 ? "Unknown" : AGM.CurrentFails.ToString());

        #endregion
      }
      catch (Exception x)
      {
        // An exception whose message begins with this text, as thrown when Invoke is called on a
        // control without a window handle, is dropped without logging; every other exception is
        // logged as an error and the update stops where it failed.
        if (x.Message.StartsWith("Invoke or BeginInvoke cannot be called on a control"))
        {
          return;
        }
        ApplicationLogger.Instance.Log(AGM.AGMName + ": Failed to update agm info: " + x.Message + ": " + x.StackTrace, ApplicationLogger.Severity.Error);
      }
    }

    /// <summary>
    /// Colours the Disk group and its Disk Space child when the free fraction is at or below the
    /// threshold, and clears the colour otherwise.
    /// </summary>
    protected void _UpdateNodeHighlights()
    {
      bool diskSpaceLow = false;

      // Ensure this operation is performed on the GUI thread
      if (this.InvokeRequired)
      {
        // Same marshalling as in _UpdateValues, but this method has no try block, so exceptions
        // from Invoke reach the caller.
        this.Invoke(new EmptyInvoke(this._UpdateNodeHighlights));
        return;
      }

      if(_agm == null)
      {
        return;
      }

      // The theme is read on every call, so a theme change appears at the next update.
      Color attentionColor = ThemeManagerFactory.GetApplicationThemeManager().CurrentTheme.AttentionColor;

      // check disk space remaining
      diskSpaceLow = (((double)_agm.DiskSpaceRemaining) / ((double)_agm.DiskSize)) <= _lowDiskSpaceThresholdPercentage;
      // Transparent is set explicitly so a highlight is removed once space recovers.
      this._nodeDiskInformation.Override.NodeAppearance.BackColor = (diskSpaceLow ? attentionColor : Color.Transparent);
      this._nodeDiskSpace.Override.NodeAppearance.BackColor = (diskSpaceLow ? attentionColor : Color.Transparent);
    }

    private void tree_Info_AfterSelect(object sender, SelectEventArgs e)
    {
      // Selecting the position node opens a map search for the current coordinates with the
      // system's default handler; invariant culture keeps a dot as the decimal separator whatever
      // the user's locale.
      if(e.NewSelections.Contains(this._nodeGPSPosition))
      {
        // Open Google Maps
        System.Diagnostics.Process.Start("http://maps.google.com/maps?q=[LAT],[LON]&iwloc=A&hl=en".Replace("[LAT]", this._agm.GPSInfo.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)).Replace("[LON]", this._agm.GPSInfo.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        // Returning here skips the No GPS Session check, since a single selection event is handled
        // as one click.
        return;
      }

      if (e.NewSelections.Contains(this._nodeNoGPSSession))
      {
        // Raised only when someone has subscribed; otherwise selecting the node has no effect.
        if (this.UserClickedNoGPSSession != null)
        {
          this.UserClickedNoGPSSession(this);
        }
      }
    }

    /// <summary>
    /// The panel fetches nothing itself; it raises UserClickedRefresh and the subscriber decides
    /// what to reload.
    /// </summary>
    private void button_RefreshInfo_Click(object sender, EventArgs e)
    {
      if (UserClickedRefresh != null)
      {
        UserClickedRefresh(this);
      }
    }
  }
}
