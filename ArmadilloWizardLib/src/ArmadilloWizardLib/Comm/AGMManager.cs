/*
 * Serves as the base manager that keeps a set of AGM devices and turns each device's parsed NMEA
 * replies into updated AGMInfo fields, signalled wait handles on that AGMInfo, and re-raised
 * events for the application. AddAGMToCache attaches every dist_ handler to the device's
 * agm.parser.NewString distributor. A parsed reply therefore arrives with that distributor as
 * sender, and the handler casts it back to the AGMInfo, logs, raises NMEASentenceReceived, stores
 * what the reply carries, and then sets a handle or raises a per-message event. The transport
 * members (OpenPort, ClosePort, the byte SendCommand and UserChooseAGM) return false in this
 * class, so a derived manager must override them before any command goes out. AGMList,
 * SelectedAGMs and the refresh flag are shared state: Initialize clears the lists for a new
 * session, an AGM's replies reach this class only after AddAGMToCache, and Dispose closes ports
 * before cleaning up each AGM.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GarlaRo;
using ArmadilloWizardLib.Comm;
using NMEAToolkit;
using ArmadilloWizardLib.Data;
using WelreRex.Logging;

namespace ArmadilloWizardLib.Comm
{
    public class AGMManager : IDisposable
    {
        /// <summary>
        /// Backs LogCommunicationSignals. It is read only in dist_XFERDONE, where it adds a log
        /// line with the file name and the device's error text.
        /// </summary>
        bool _logCommSignals = false;
        /// <summary>
        /// Backs LogCommunicationPackets; it starts off, like the signals flag.
        /// </summary>
        bool _logCommPackets = false;

        /// <summary>
        /// Forwards the percent-done values from every cached AGM, because AddAGMToCache hooks each
        /// AGM's PacketReceived to OnPacketReceived.
        /// </summary>
        public event PacketReceivedHandler PacketReceived;
        /// <summary>
        /// Fired when the AGMManager starts using Bluetooth to discover new
        /// AGM devices.
        /// </summary>
        public event AGMEventHandler AGMDiscoveryStarted;
        /// <summary>
        /// Raised by StartAGMDiscovery with the manager itself as sender. The null check lets the
        /// event be raised when no one has subscribed.
        /// </summary>
        protected void OnAGMDiscoveryStarted(object sender)
        { if (AGMDiscoveryStarted != null) { AGMDiscoveryStarted(sender); } }
        /// <summary>
        /// Fired when the AGMManager stops using bluetooth (because it has found the
        /// devices within the timeout, or because the user stopped it.
        /// </summary>
        public event AGMEventHandler AGMDiscoveryCompleted;
        /// <summary>
        /// Besides raising the event, this resets the refresh flag that Refresh sets. UserRefreshed
        /// is therefore true only between a Refresh call and the next completed discovery.
        /// </summary>
        protected void OnAGMDiscoveryCompleted(object sender)
        {
            if (AGMDiscoveryCompleted != null) { AGMDiscoveryCompleted(sender); } 
            // The reset comes after the subscribers have run, so handlers of AGMDiscoveryCompleted
            // still see UserRefreshed as true for the refresh that led to this completion.
            _userRefresh = false;
        }
        /// <summary>
        /// Fired whenever a new AGM is detected over the air.  This AGM was not
        /// in the list that was passed into FindStayAliveAGMs
        /// </summary>
        public event AGMInfoHandler AGMDetected;
        /// <summary>
        /// A null-checked raiser for AGMDetected. Nothing in this class calls it, so a derived
        /// manager decides when a new device counts as detected.
        /// </summary>
        protected void OnAGMDetected(object sender, AGMInfo info)
        { if (AGMDetected != null) { AGMDetected(sender, info); } }
        /// <summary>
        /// Fired when an AGM device which was found earlier is no longer
        /// in range.
        /// </summary>
        public event AGMInfoHandler AGMLost;
        /// <summary>
        /// A null-checked raiser for AGMLost, in the same pattern as the other raisers here.
        /// </summary>
        protected void OnAGMLost(object sender, AGMInfo info)
        { if (AGMLost != null) { AGMLost(sender, info); } }
        /// <summary>
        /// Fired whenever any valid NMEA sentence comes from any AGM device.  This
        /// will be fired VERY offten.
        /// </summary>
        public event NMEASentenceReceivedHandler NMEASentenceReceived;
        /// <summary>
        /// Every dist_ handler calls this with the raw sentence of the reply. dist_STATEINAND,
        /// dist_STREAMSTAT and dist_FSERROR call it before their null check, so subscribers can
        /// receive a null agm from those three.
        /// </summary>
        protected void OnNMEASentenceReceived(AGMInfo agm, string sentence)
        { if (NMEASentenceReceived != null) { NMEASentenceReceived(agm, sentence); } }
        /// <summary>
        /// Fired whenever we send a NMEA sentence to an AGM.
        /// </summary>
        public event NMEACommandSentHandler NMEASentenceSent;
        /// <summary>
        /// Raises NMEASentenceSent. No send path in this class calls it.
        /// </summary>
        protected void OnNMEACommandSent(AGMInfo agm, string sentence)
        { if (NMEASentenceSent != null) { NMEASentenceSent(agm, sentence); } }
        /// <summary>
        /// Fired when the AGMManager receives a byte array which is part of
        /// a file being downloaded.
        /// </summary>
        public event FilePacketReceivedHandler AGMFilePacketReceived;
        /// <summary>
        /// AddAGMToCache hooks this to each AGM's FilePacketReceived. The buffer and length are
        /// passed on unchanged.
        /// </summary>
        protected void OnAGMFilePacketReceived(AGMInfo agm, byte[] buffer, int length)
        { if (AGMFilePacketReceived != null) { AGMFilePacketReceived(agm, buffer, length); } }
        /// <summary>
        /// Fired when the AGMManager receives a byte array from a port
        /// for direct downloads.
        /// data received to lorvenor over BT.
        /// byte array tells lorvenor what to display (not lorvenor responsibility to decipher).
        /// </summary>
        public event FilePacketReceivedHandler AGMDataReceivedOnPort;
        /// <summary>
        /// Hooked to each cached AGM's DataReceivedOnPort, so raw port data from any device
        /// surfaces through the single AGMDataReceivedOnPort event.
        /// </summary>
        protected void OnAGMDataReceived(AGMInfo agm, byte[] buffer, int length)
        { if (AGMDataReceivedOnPort != null) { AGMDataReceivedOnPort(agm, buffer, length); } }
        /// <summary>
        /// Fired when the AGMManager sends data out over a port.
        /// </summary>
        public event FilePacketReceivedHandler AGMDataSentOnPort;
        /// <summary>
        /// Hooked to each cached AGM's DataSentOnPort, which mirrors outgoing bytes to subscribers
        /// of AGMDataSentOnPort.
        /// </summary>
        protected void OnAGMDataSent(AGMInfo agm, byte[] buffer, int length) 
        { if (AGMDataSentOnPort != null) { AGMDataSentOnPort(agm, buffer, length); } }
        /// <summary>
        /// fired when the AGMManager receives a file transfer status
        /// </summary>
        public event FileTransferStatusReceivedHandler FileTransferStatusReceived;
        /// <summary>
        /// Unlike the protected raisers around it, this one is public, so code outside the class
        /// hierarchy can push a transfer status to subscribers.
        /// </summary>
        public void OnAGMFileTransferStatusReceived(AGMInfo agm, string status)
        { 
            if (FileTransferStatusReceived != null) 
            { 
                FileTransferStatusReceived(agm, status); 
            } 
        }

        /// <summary>
        /// Fired when download file position == file size - only done for internal count - not when packet
        /// comes in
        /// </summary>
        /// <param name="source"></param>
        /// <param name="percentDone"></param>
        public void OnPacketReceived(object source, double percentDone)        
        {if(PacketReceived != null) { PacketReceived(source, percentDone); } }
        /// <summary>
        /// Fired when a trigger (magnetic, antenna) is received by a configured AGM.
        /// 
        /// type - if the sensor name is set to "AGMAMR", then this trigger will always have
        /// "Magnetic_Trigger".  If the sensor name is anything else, it will always be
        /// "Antenna_Trigger".
        /// </summary>
        public event TriggerHandler TriggerReceived;
        /// <summary>
        /// Only dist_SENSORSTAT calls this, passing a trigger type it derives from the reply's
        /// sensor name.
        /// </summary>
        protected void OnTriggerReceived(AGMInfo agm, ResponseSENSORSTATEventArgs e, TRIGGER_TYPE type)
        { if (TriggerReceived != null) { TriggerReceived(agm, e, type); } }
        /// <summary>
        /// Below functions get called when AGM data comes through
        /// that might be of use to the application.  They fire
        /// AGM specific events via the AGMInfo class
        /// </summary>
        

        public event NMEA_XFERERRORHandler NMEA_XFERERRORReceived;        
        /// <summary>
        /// The per-message events below are raised, where they are raised at all, by the matching
        /// dist_ handler after it has updated the AGM. The file-system and transfer-error events
        /// pass only the sender and the args; the others also pass the AGMInfo.
        /// </summary>
        public event NMEA_XFERREADYHandler NMEA_XFERREADYReceived;
        public event NMEA_XFERDONEHandler NMEA_XFERDONEReceived;
        public event NMEA_IDENTHandler NMEA_IDENTReceived;
        public event NMEA_FSDIRENTRYHandler NMEA_FSDIRENTRYReceived;
        public event NMEA_FSSUCCESSHandler NMEA_FSSUCCESSReceived;
        public event NMEA_FSERRORHandler NMEA_FSERRORReceived;
        public event NMEA_AGMDATHandler NMEA_AGMDATReceived;
        public event NMEA_DETECTINFOHandler NMEA_DETECTINFOReceived;
        public event NMEA_DISCONNECTACKHandler NMEA_DISCONNECTACKReceived;
        public event NMEA_PARAMHandler NMEA_PARAMReceived;
        public event NMEA_DEFAULTHandler NMEA_DEFAULTReceived;
        public event NMEA_POWERSTATHandler NMEA_POWERSTATReceived;
        public event NMEA_STATEBATTERYHandler NMEA_STATEBATTERYReceived;
        public event NMEA_STATERTCTIMEHandler NMEA_STATERTCTIMEReceived;
        public event NMEA_STATEGPSHandler NMEA_STATEGPSReceived;
        public event NMEA_STATEGPSFixHandler NMEA_STATEGPSFixReceived;
        public event NMEA_STATEINANDHandler NMEA_STATEINANDReceived;
        public event NMEA_STATEMONITORHandler NMEA_STATEMONITORReceived;
        public event NMEA_STREAMSTATHandler NMEA_STREAMSTATReceived;
        public event NMEA_AGMSTATEHandler NMEA_AGMSTATEReceived;
        public event NMEA_PINGHandler NMEA_AGMPingReceived;
        public event NMEA_CURRENTTIMEHandler NMEA_CURRENTTIMEReceived;
        public event NMEA_FLASHSTATHandler NMEA_FLASHSTATReceived;
        public event NMEA_FSDIRERRORHandler NMEA_FSDIRERRORReceived;
        public event NMEA_SENSORSTATHandler NMEA_SENSORSTATReceived;
        public event NMEA_STATEHFPHandler NMEA_STATEHFPReceived;
        public event NMEA_WAKEALARMSTATHandler NMEA_WAKEALARMSTATReceived;


        #region members
        /// <summary>
        /// Toggles the extra transfer-done logging in dist_XFERDONE. The setting takes effect on
        /// the next XFERDONE reply.
        /// </summary>
        public bool LogCommunicationSignals
        {
            get{return _logCommSignals;}
            set { this._logCommSignals = value; }
        }
        /// <summary>
        /// Wraps _logCommPackets. It has the same default (false) as the signals flag.
        /// </summary>
        public bool LogCommunicationPackets
        {
            get {return this._logCommPackets;}
            set { this._logCommPackets = value; }
        }

        /// <summary>
        /// Set to True if the downloading applet needs to sort the 
        /// list of AGMs, to False if the applet does not need to sort
        /// the list, usually because the derived class will already
        /// be in an appropriate order.
        /// </summary>
        public bool SortList = true;

        /// <summary>
        /// List of AGMs that are currently known to the manager.
        /// </summary>
        public List<AGMInfo> AGMList = new List<AGMInfo>();
        /// <summary>
        /// The AGMs that the user has selected for communication.  Usually
        /// set by the protocol, but depending on how the hardware and the UI
        /// interact, it might be more efficient for the UI to set this list
        /// manually.
        /// </summary>
        public List<AGMInfo> SelectedAGMs = new List<AGMInfo>();
        #endregion

        public AGMManager()
        {
            SortList = true;
        }

        #region variables
        protected bool detectedAGMsOnce = false;
        /// <summary>
        /// Backs the public myStore property. This class only stores the reference and never
        /// dereferences it, so it may stay null here.
        /// </summary>
        protected IDataStore _myStore;
        /// <summary>
        /// The refresh-related flags are protected and their properties are read-only. Only this
        /// class or a derived manager can change them.
        /// </summary>
        protected bool _StartsWithRefresh = false;
        protected bool _SupportsRefresh = true;
        /// <summary>
        /// Starts at 1 and can be replaced through AverageTransferSpeed. This class does not
        /// compute it.
        /// </summary>
        protected long _aveTransferSpeed = 1;
        protected bool _AllowPortSelection = false;
        /// <summary>
        /// Defaults to -1. The value is only exposed through MaxConnections, and this class does
        /// not interpret it.
        /// </summary>
        protected int _MaxConnections = -1;
        protected string _Message_NoAGMsFound = "No AGMs were detected within the range of this device.";
        /// <summary>
        /// Set by Refresh, cleared in OnAGMDiscoveryCompleted and read through UserRefreshed.
        /// </summary>
        private bool _userRefresh = false;
        /// <summary>
        /// Written by Cancel(bool). Being protected, it is visible to derived managers, which
        /// decide what a cancel means.
        /// </summary>
        protected bool _Cancel = false;
        /// <summary>
        /// These tuning values are public static, so changing one changes it for every manager
        /// instance in the process.
        /// </summary>
        public static int AGM_TIMEOUT_CMD = 1000;
        public static int AGM_TIMEOUT_FORMAT = 30000;
        public static int AGM_RETRY_COUNT = 3;
        /// <summary>
        /// Copied from AGMInfo.BUF_SIZE when AGMManager's static fields are initialised, so both
        /// start out as the same number.
        /// </summary>
        public static int DOWNLOAD_BUF_SIZE = AGMInfo.BUF_SIZE;

        
        
        #endregion


        /// <summary>
        /// Plain get/set around _myStore, with no validation or notification.
        /// </summary>
        public IDataStore myStore
        {
            get { return _myStore; }
            set { _myStore = value; }
        }
        /// <summary>
        /// Empty in this class. Calling it on a base AGMManager does nothing.
        /// </summary>
        public virtual void RefreshFromMemoryStore()
        {        
        }       

        #region properties
        /// <summary>
        /// Defaults to true through _SupportsRefresh. A derived manager that cannot refresh changes
        /// the protected field.
        /// </summary>
        public bool SupportsRefresh { get { return _SupportsRefresh; } }
        /// <summary>
        /// Defaults to false. A derived manager sets _StartsWithRefresh when a session should begin
        /// with a refresh.
        /// </summary>
        public bool StartsWithRefresh { get { return _StartsWithRefresh; } }
        /// <summary>
        /// Read and written freely. The initial value is 1, not 0.
        /// </summary>
        public long AverageTransferSpeed
        {
            get { return _aveTransferSpeed; }
            set { _aveTransferSpeed = value; }
        }        
        /// <summary>
        /// Defaults to false, and only a derived manager can change it through _AllowPortSelection.
        /// </summary>
        public bool AllowPortSelection { get { return _AllowPortSelection; } }
        /// <summary>
        /// the max connections allowed - size limit for the connection limiter
        /// </summary>
        public int MaxConnections
        {
            // Returns the stored value unchanged, including the -1 default.
            get { return _MaxConnections; }
            set { _MaxConnections = value; }
        }
        /// <summary>
        /// Returns the fixed default text unless a derived manager replaces _Message_NoAGMsFound.
        /// </summary>
        public string Message_NoAGMsFound { get { return _Message_NoAGMsFound; } }
        #endregion

        /// <summary>
        /// Cleans up the manager's internals.  Should be called whenever
        /// a new download session is starting.
        /// </summary>
        public virtual void Initialize()
        {
            // Only RemoveAGMFromCache detaches the handlers that AddAGMToCache attached. Clearing
            // the list directly leaves those AGMs' events still wired to this manager.
            AGMList.Clear();
            SelectedAGMs.Clear();                
        }

        #region AGMStringDistributor distribution functions

        #region throw away object
        /// <summary>
        /// Handles stream data replies. It signals evtSetStreamDone, the same handle
        /// dist_STREAMSTAT sets, so either reply releases code waiting on that handle.
        /// </summary>
        public virtual void dist_AGMDAT(
            object sender,
            ResponseAGMDATEventArgs e    )
        {
            // Each handler recovers the AGM from the distributor that raised the event.
            // AddAGMToCache subscribes to agm.parser.NewString, so sender is that distributor; any
            // other sender type makes this cast throw InvalidCastException.
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            if (NMEA_AGMDATReceived != null)
            { NMEA_AGMDATReceived(sender, agm, e); }
            // Set after the AGMDAT subscribers have run, so a waiter is released only once they
            // finish.
            agm.evtSetStreamDone.Set();
        }
        /// <summary>
        /// Only logs the detect-info reply and forwards its sentence. No AGM field or handle
        /// changes.
        /// </summary>
        public virtual void dist_DETECTINFO(
            object sender,
            ResponseDETECTINFOEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            ApplicationLogger.Instance.Log(agm.AGMName+": DETECTINFO: " + e.Message.Sentence);
            OnNMEASentenceReceived( agm, e.Message.Sentence );
        }
        /// <summary>
        /// Handles a disconnect acknowledgement the same way: it logs and forwards the sentence,
        /// and sets no handle.
        /// </summary>
        public virtual void dist_DISCONNECTACK(
            object sender,
            ResponseDISCONNECTACKEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            ApplicationLogger.Instance.Log(agm.AGMName+": DISCONNECT ACK: " + e.Message.Sentence);
            OnNMEASentenceReceived( agm, e.Message.Sentence );
        }
        #endregion

        #region PARAM
        /*$lorvenor,PARAM,0,<CutOffFrequency>
$lorvenor,PARAM,1,<AntHorzGain>
$lorvenor,PARAM,2,<GeoIntGain>
$lorvenor,PARAM,3,<JobName>
$lorvenor,PARAM,4,<SiteName>
$lorvenor,PARAM,5,<SiteComments>
$lorvenor,PARAM,6,<TimeToTryGPSAtStartup>
$lorvenor,PARAM,7,<IntervalInSecondsBetweenTryingGPS>
$lorvenor,PARAM,9,<RTCStaleTime>
$lorvenor,PARAM,10,<RTCTooStaleTime>
$lorvenor,PARAM,11,<IntervalInSecondsForAutomonBanner>
$lorvenor,PARAM,12,<MonitorImmediatelyOnStartup>
$lorvenor,PARAM,13,<RequireValidGPSToMonitor>
$lorvenor,PARAM,14,TurnBluetoothOffWhenMonitoring <TurnBluetoothOffWhenMonitoring>
$lorvenor,PARAM,15,<TimeSecondsTillTurningBluetoothOff>
$lorvenor,PARAM,16,<MonitorMainTask>
$lorvenor,PARAM,17,<AGMName>
$lorvenor,PARAM,18,<FirmwareVersion>
$lorvenor,PARAM,19,<BootLoaderVersion>
$lorvenor,PARAM,20,<Hardware>
$lorvenor,PARAM,21,<GeoExtGain>
$lorvenor,PARAM,22,<GeoIntGain>
$lorvenor,PARAM,23,<AntHorzGain>
$lorvenor,PARAM,24,<AntHorzMilliVoltsTrigValue>
$lorvenor,PARAM,25,<AntVertGain>
$lorvenor,PARAM,26,<AntVertMilliVoltsTrigValue>
$lorvenor,PARAM,27,<AntExtGain>
$lorvenor,PARAM,28,<AntExtMilliVoltsTrigValue>
$lorvenor,PARAM,29,<AntHorzPointsInARow>
$lorvenor,PARAM,30,<AntVertPointsInARow>
$lorvenor,PARAM,31,<AntExtPointsInARow>
$lorvenor,PARAM,32,<TriggerOnMFL>
$lorvenor,PARAM,33,<TriggerOnAntHorz>
$lorvenor,PARAM,34,<TriggerOnAntVert>
$lorvenor,PARAM,35,<TriggerOnAntExt>
$lorvenor,PARAM,38,<TimeInMinutesOffsetFromUTC>
$lorvenor,PARAM,39,<BluetoothAddressOfHFP>
$lorvenor,PARAM,40,<PassKeyOfHFP>
$lorvenor,PARAM,41,<FactoryID>*/
        public virtual void dist_PARAM(
            object sender,
            ResponsePARAMEventArgs e)
        {
            // Applies one PARAM reply to the AGM's matching field. The listing above gives the
            // parameter numbers the device may send. Each reply carries a single parameter, so the
            // full configuration arrives as a sequence of calls into this method.
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            // Without an AGM the reply is only logged. evtResponseReceived is not set and no event
            // fires for it.
            if (agm == null) { ApplicationLogger.Instance.Log("dist_PARAM received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName + ": PARAM: " + e.Message.Sentence);
            OnNMEASentenceReceived( agm, e.Message.Sentence );
            // Parameter types without a case here change no field, but they still raise
            // NMEA_PARAMReceived and set evtResponseReceived below.
            switch (e.Message.ParamType)
            {
                // Text parameters are stored exactly as received, without trimming. The version
                // and hardware strings further down are trimmed.
                case PARAMETERS.AGMNAME:
                    agm.AGMName = e.Message.ParamValue;
                    break;
                case PARAMETERS.JOBNAME:
                    agm.JobName = e.Message.ParamValue;
                    break;
                case PARAMETERS.FACTORYID:
                    agm.FactoryID = e.Message.ParamValue;
                    break;
                case PARAMETERS.SITECOMMENTS:
                    agm.SiteComments = e.Message.ParamValue;
                    break;
                case PARAMETERS.SITENAME:
                    agm.SiteName = e.Message.ParamValue;
                    break;
                case PARAMETERS.AMRAUTODETECT:
                    // Only the exact text "0" turns the trigger off. "1", "2" or an empty value
                    // all turn it on, unlike the later flags that need exactly "1".
                    if (e.Message.ParamValue == "0") { agm.TriggersOnMFL = false; }
                    else { agm.TriggersOnMFL = true; }
                    break;
                case PARAMETERS.ANTAUTODETECT:
                    if (e.Message.ParamValue == "0") { agm.TriggersOnAntennaH = false; }
                    else { agm.TriggersOnAntennaH = true; }
                    break;
                case PARAMETERS.ANTVAUTODETECT:
                    if (e.Message.ParamValue == "0") { agm.TriggersOnAntennaV = false; }
                    else { agm.TriggersOnAntennaV = true; }
                    break;
                case PARAMETERS.ANTEAUTODETECT:
                    if (e.Message.ParamValue == "0") { agm.TriggersOnAntennaE = false; }
                    else { agm.TriggersOnAntennaE = true; }
                    break;
                case PARAMETERS.BOOTVERSION:
                    // Trimmed so that padding in the reply does not end up in the stored version
                    // string.
                    agm.BootLoaderVersion = e.Message.ParamValue.Trim();
                    break;
                case PARAMETERS.FIRMWARE:
                    agm.FirmwareVersion = e.Message.ParamValue.Trim();
                    break;
                case PARAMETERS.HARDWARE:
                    agm.Hardware = e.Message.ParamValue.Trim();
                    break;
                case PARAMETERS.GEOEXTGAIN:
                    // Convert.ToInt32 returns 0 for a null string and throws on text such as "12a"
                    // or on a value beyond Int32. The catch logs the failure and leaves the
                    // previous GeoExtGain in place.
                    try { agm.GeoExtGain = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert GEOEXTGAIN PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.GEOINTGAIN:
                // GEOGAIN shares the GeoIntGain field, so whichever of the two arrives last
                // wins.
                case PARAMETERS.GEOGAIN:
                    try { agm.GeoIntGain = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert GEOINTGAIN PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTHORZGAIN:
                // ANTGAIN is stored in AntHGain alongside ANTHORZGAIN, so the last of the two
                // to arrive sets the value.
                case PARAMETERS.ANTGAIN:
                    // Parse failures for the two gain aliases are logged under the ANTHORZGAIN
                    // name, whichever alias was sent.
                    try { agm.AntHGain = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTHORZGAIN PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTHORZTHRESH:
                    // Convert.ToSingle parses with the current culture, so a value like "1.5" may
                    // fail where the decimal separator is a comma. A failure leaves the old
                    // threshold in place.
                    try { agm.AntHThreshold = Convert.ToSingle(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTHORZTHRESH PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTHORZINAROW:
                    // The points-in-a-row counts are integers; a fractional value such as "2.5"
                    // throws and is only logged.
                    try { agm.AntHPtsInARow = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTHORZINAROW PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTVERTGAIN:
                    try { agm.AntVGain = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTVERTGAIN PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTVERTTHRESH:
                    try { agm.AntVThreshold = Convert.ToSingle(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTVERTTHRESH PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTVERTINAROW:
                    try { agm.AntVPtsInARow = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTVERTINAROW PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTEXTGAIN:
                    try { agm.AntEGain = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTEXTGAIN PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTEXTTHRESH:
                    try { agm.AntEThreshold = Convert.ToSingle(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTEXTTHRESH PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTEXTINAROW:
                    try { agm.AntEPtsInARow = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTEXTINAROW PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.TIMEZONE:
                    try
                    {
                        // The value is read as hours and minutes packed as HHMM. For example, 545
                        // gives 545/100 = 5 hours and 545-500 = 45 minutes, so TimeOffset = 5 +
                        // 45/60.0 = 5.75.
                        int intOffset = Convert.ToInt32(e.Message.ParamValue);
                        // Integer division truncates toward zero, so a negative value keeps its
                        // sign in both parts. For -530, hours = -5 and minutes = -530-(-500) =
                        // -30, giving -5.5.
                        int offsetHours = intOffset / 100;
                        int offsetMinutes = intOffset - (offsetHours * 100);
                        // Dividing by 60.0 instead of 60 keeps the fraction; integer division
                        // would make 45/60 equal to 0.
                        agm.TimeOffset = offsetHours + offsetMinutes / 60.0;
                    }
                    catch (Exception ex)
                    {
                        ApplicationLogger.Instance.Log(agm.AGMName+": Failed to convert TIMEZONE PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR);
                    }
                    break;
                case PARAMETERS.HFPADDRESS:
                    agm.HFPAddress = e.Message.ParamValue;
                    break;
                case PARAMETERS.HFPPASSKEY:
                    agm.HFPPassKey = e.Message.ParamValue;
                    break;
                case PARAMETERS.AUTOMONDLY:
                    try { agm.AutoMonitorDelay = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert AutoMonDly PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.CUTOFFFREQ:
                    try { agm.CutOffFrequency = Convert.ToSingle(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert Cut Off Freq PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.INITIALREADY:
                    // This flag, and the ones below it that compare with "1", is true only for the
                    // exact text "1". "0", "2", " 1" and empty all give false.
                    agm.MonitorImmediatelyOnStartup = (e.Message.ParamValue == "1");                    
                    break;
                case PARAMETERS.REQUIRESYNC:
                    agm.RequireValidGPSToMonitor = (e.Message.ParamValue == "1");
                    break;
                case PARAMETERS.WATCHMAINTASK:
                    agm.MonitorMainTask = (e.Message.ParamValue == "1");
                    break;
                case PARAMETERS.RTCSTALE:
                    try { agm.RTCStaleTime = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert RTCSTALE PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.RTCTOOSTALE:
                    try { agm.RTCTooStale = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception ex) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert RTCTOOSTALE PARAM: " + e.Message.ParamValue + ": " + ex.Message, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.TIMETRYGPS:
                    // This catch and the next few drop the exception text and log only the
                    // offending value.
                    try { agm.GPSKeepTryingTime = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert TIMETRYGPS PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.TIMERETRYGPS:
                    try { agm.GPSKeepTryingInterval = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert TIMERETRYGPS PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.BTOFFTIME:
                    try { agm.TurnBluetoothOffDelay = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert BTOFFTIME PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.TURNBTOFF:
                    agm.TurnBluetoothOffWhenMonitoring = (e.Message.ParamValue == "1");
                    break;
            }            
            // Subscribers run before the handle is set, so a thread waiting on evtResponseReceived
            // resumes only after they return.
            if (NMEA_PARAMReceived != null)
            { NMEA_PARAMReceived(sender, agm, e); }
            agm.evtResponseReceived.Set();
        }
        #endregion

        #region DEFAULT
        /// <summary>
        /// Applies a DEFAULT reply to the same AGMInfo fields that dist_PARAM writes, so whichever
        /// of the two replies arrives last sets the value. It has no cases for FACTORYID, the three
        /// points-in-a-row counts, WATCHMAINTASK or RTCTOOSTALE, and those types change nothing
        /// here. Parse failures are logged without the exception message.
        /// </summary>
        public virtual void dist_DEFAULT(
            object sender,
            ResponseDEFAULTEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            // As in dist_PARAM, a reply with no AGM is logged and dropped without signalling
            // evtResponseReceived.
            if (agm == null) { ApplicationLogger.Instance.Log("dist_DEFAULT received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName + ": DEFAULT PARAM: " + e.Message.Sentence);
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            switch (e.Message.ParamType)
            {
                case PARAMETERS.AGMNAME:
                    agm.AGMName = e.Message.ParamValue;
                    break;
                case PARAMETERS.JOBNAME:
                    agm.JobName = e.Message.ParamValue;
                    break;
                case PARAMETERS.SITECOMMENTS:
                    agm.SiteComments = e.Message.ParamValue;
                    break;
                case PARAMETERS.SITENAME:
                    agm.SiteName = e.Message.ParamValue;
                    break;
                case PARAMETERS.AMRAUTODETECT:
                    if (e.Message.ParamValue == "0") { agm.TriggersOnMFL = false; }
                    else { agm.TriggersOnMFL = true; }
                    break;
                case PARAMETERS.ANTAUTODETECT:
                    if (e.Message.ParamValue == "0") { agm.TriggersOnAntennaH = false; }
                    else { agm.TriggersOnAntennaH = true; }
                    break;
                case PARAMETERS.ANTVAUTODETECT:
                    if (e.Message.ParamValue == "0") { agm.TriggersOnAntennaV = false; }
                    else { agm.TriggersOnAntennaV = true; }
                    break;
                case PARAMETERS.ANTEAUTODETECT:
                    if (e.Message.ParamValue == "0") { agm.TriggersOnAntennaE = false; }
                    else { agm.TriggersOnAntennaE = true; }
                    break;
                case PARAMETERS.BOOTVERSION:
                    agm.BootLoaderVersion = e.Message.ParamValue.Trim();
                    break;
                case PARAMETERS.FIRMWARE:
                    agm.FirmwareVersion = e.Message.ParamValue.Trim();
                    break;
                case PARAMETERS.HARDWARE:
                    agm.Hardware = e.Message.ParamValue.Trim();
                    break;
                case PARAMETERS.GEOEXTGAIN:
                    try { agm.GeoExtGain = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert GEOEXTGAIN PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                // GEOINTGAIN and GEOGAIN share the GeoIntGain field here too, so the later reply
                // wins.
                case PARAMETERS.GEOINTGAIN:
                case PARAMETERS.GEOGAIN:
                    try { agm.GeoIntGain = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert GEOINTGAIN PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                // ANTHORZGAIN and ANTGAIN both land in AntHGain, the same as in dist_PARAM.
                case PARAMETERS.ANTHORZGAIN:
                case PARAMETERS.ANTGAIN:
                    try { agm.AntHGain = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTHORZGAIN PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTHORZTHRESH:
                    try { agm.AntHThreshold = Convert.ToSingle(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTHORZTHRESH PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTVERTGAIN:
                    try { agm.AntVGain = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTVERTGAIN PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTVERTTHRESH:
                    try { agm.AntVThreshold = Convert.ToSingle(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTVERTTHRESH PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTEXTGAIN:
                    try { agm.AntEGain = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTEXTGAIN PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.ANTEXTTHRESH:
                    try { agm.AntEThreshold = Convert.ToSingle(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert ANTEXTTHRESH PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.TIMEZONE:
                    try
                    {
                        // The same HHMM unpacking as in dist_PARAM: -130 becomes -1 hour and -30
                        // minutes, so TimeOffset = -1.5.
                        int intOffset = Convert.ToInt32(e.Message.ParamValue);
                        int offsetHours = intOffset / 100;
                        int offsetMinutes = intOffset - (offsetHours * 100);
                        agm.TimeOffset = offsetHours + offsetMinutes / 60.0;
                    }
                    catch (Exception)
                    {
                        // Unlike the other failures, this log call gives no severity, so it uses
                        // the logger's default level.
                        ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert PARAM: " + e.Message.ParamValue);
                    }
                    break;
                case PARAMETERS.HFPADDRESS:
                    agm.HFPAddress = e.Message.ParamValue;
                    break;
                case PARAMETERS.HFPPASSKEY:
                    agm.HFPPassKey = e.Message.ParamValue;
                    break;
                case PARAMETERS.AUTOMONDLY:
                    try { agm.AutoMonitorDelay = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert AutoMonDly PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.CUTOFFFREQ:
                    try { agm.CutOffFrequency = Convert.ToSingle(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert Cut Off Freq PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.INITIALREADY:
                    agm.MonitorImmediatelyOnStartup = (e.Message.ParamValue == "1");
                    break;
                case PARAMETERS.REQUIRESYNC:
                    agm.RequireValidGPSToMonitor = (e.Message.ParamValue == "1");
                    break;
                case PARAMETERS.RTCSTALE:
                    try { agm.RTCStaleTime = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert RTCSTALE PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.TIMETRYGPS:
                    try { agm.GPSKeepTryingTime = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert TIMETRYGPS PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.TIMERETRYGPS:
                    try { agm.GPSKeepTryingInterval = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert TIMERETRYGPS PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.BTOFFTIME:
                    try { agm.TurnBluetoothOffDelay = Convert.ToInt32(e.Message.ParamValue); }
                    catch (Exception) { ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to convert BTOFFTIME PARAM: " + e.Message.ParamValue, ApplicationLogger.Severity.ERROR); }
                    break;
                case PARAMETERS.TURNBTOFF:
                    agm.TurnBluetoothOffWhenMonitoring = (e.Message.ParamValue == "1");
                    break;
            }
            // The event fires before evtResponseReceived is set, the same order as in dist_PARAM.
            if (NMEA_DEFAULTReceived != null)
            { NMEA_DEFAULTReceived(sender, agm, e); }
            agm.evtResponseReceived.Set();
        }        
        #endregion

        /// <summary>
        /// Stores the reported power state and releases any waiter on evtResponseReceived. It
        /// raises no per-message event.
        /// </summary>
        public virtual void dist_POWERSTAT(
            object sender,
            ResponsePOWERSTATEventArgs e)
        {
            // This handler has no null check on the AGM before it logs the name.
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            ApplicationLogger.Instance.Log(agm.AGMName + ": POWERSTAT: " + e.Message.Sentence);
            OnNMEASentenceReceived( agm, e.Message.Sentence );
            agm.PowerState = e.Message.IsOn;
            agm.evtResponseReceived.Set();
        }
        /// <summary>
        /// Stores the battery voltage. The handle is set before the event fires, so a waiter can
        /// resume while subscribers of NMEA_STATEBATTERYReceived are still running.
        /// </summary>
        public virtual void dist_STATEBATTERY(
            object sender,
            ResponseSTATEBATTERYEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) { ApplicationLogger.Instance.Log("dist_STATEBATTERY received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName + ": STATEBATTERY: " + e.Message.Sentence);
            OnNMEASentenceReceived( agm, e.Message.Sentence );
            agm.BatteryVoltage = e.Message.Volts;
            agm.evtResponseReceived.Set();
            if (NMEA_STATEBATTERYReceived != null)
            { NMEA_STATEBATTERYReceived(sender, agm, e); }
        }
        /// <summary>
        /// Stores the GPS state as its ToString text and sets no handle. Code that needs it reads
        /// agm.GPSState or subscribes to NMEA_STATEGPSReceived.
        /// </summary>
        public virtual void dist_STATEGPS(
            object sender,
            ResponseSTATEGPSEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            // Even without an AGM the reported state is logged, which leaves some trace of the
            // dropped reply.
            if (agm == null) { ApplicationLogger.Instance.Log("StateGPS received - no specified AGM device - "+e.Message.State.ToString(), ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName + ": STATEGPS: " + e.Message.Sentence);
            OnNMEASentenceReceived( agm, e.Message.Sentence );
            agm.GPSState = e.Message.State.ToString();
            if (NMEA_STATEGPSReceived != null)
            { NMEA_STATEGPSReceived(sender, agm, e); }
        }
        /// <summary>
        /// Converts a GPS fix reply into the pass-file GPS record and stores it on the AGM. It sets
        /// no handle.
        /// </summary>
        public virtual void dist_STATEGPSFIX(
            object sender,
            ResponseSTATEGPSFIXEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            // The null-conditional keeps this warning from throwing when the message itself is
            // null.
            if (agm == null) { ApplicationLogger.Instance.Log("StateGPSFix received - no specified AGM device - " + e.Message?.ToString(), ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName + ": STATEGPSFIX: " + e.Message.Sentence);
            OnNMEASentenceReceived( agm, e.Message.Sentence );

            // A fresh record is filled completely before one assignment to agm.GPSInfo. Each reply
            // therefore replaces the previous fix rather than merging fields with it.
            ArmadilloPassFile.GPSInfo info = new ArmadilloPassFile.GPSInfo();
            info.ValidFix = e.Message.FixValid;
            // The enum cast maps by numeric value and does no range check, so an unknown quality
            // code is stored as an unnamed enum value.
            info.Quality = (Armadillo_DataFile.GPSQuality)e.Message.Quality;
            info.NumberOfSatellites = e.Message.NumSat;
            info.TimeOfLastFix = e.Message.FixTime;
            info.Latitude = e.Message.Lat;
            info.Longitude = e.Message.Lon;
            info.HDOP = e.Message.HDOP;
            info.HorizontalAccuracy = e.Message.hAcc;
            info.VerticalAccuracy = e.Message.vAcc;
            info.Elevation = e.Message.Height;

            agm.GPSInfo = info;
            if (NMEA_STATEGPSFixReceived != null)
            { NMEA_STATEGPSFixReceived(sender, agm, e); }
        }
        /// <summary>
        /// Copies the real-time-clock sync statistics onto the AGM, then raises
        /// NMEA_STATERTCTIMEReceived. It sets no handle.
        /// </summary>
        public virtual void dist_STATERTCTIME(
            object sender,
            ResponseSTATERTCTIMEEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) { ApplicationLogger.Instance.Log("StateRTCTime received - no specified AGM device - " + e.Message?.ToString(), ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName + ": STATERTCTIME: " + e.Message.Sentence);
            OnNMEASentenceReceived( agm, e.Message.Sentence );
            agm.NoGPSSession = e.Message.NoGPSSession;
            agm.RTCStaleOnAlert = e.Message.OnAlert;
            agm.PastFails = e.Message.PastFails;
            agm.CurrentFails = e.Message.CurrentFails;
            agm.SecondsSinceLastRTCSync = e.Message.SecondsSinceSync;
            if (NMEA_STATERTCTIMEReceived != null)
            { NMEA_STATERTCTIMEReceived(sender, agm, e); }
        }
        /// <summary>
        /// Records total and remaining storage bytes, then releases waiters on
        /// evtStateINANDReceived.
        /// </summary>
        public virtual void dist_STATEINAND(
            object sender,
            ResponseSTATEINANDEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            // The sentence is forwarded before the null check, so NMEASentenceReceived subscribers
            // may get a null AGM from this reply.
            OnNMEASentenceReceived( agm, e.Message.Sentence );
            if (agm == null) { ApplicationLogger.Instance.Log("dist_STATEINAND received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            agm.DiskSize = e.Message.BytesTotal;
            agm.DiskSpaceRemaining = e.Message.BytesRemain;
            agm.evtStateINANDReceived.Set();
        }
        /// <summary>
        /// Records how many passes the device holds and releases waiters on evtMonitorStatDone.
        /// Monitoring on or off is only logged, not stored.
        /// </summary>
        public virtual void dist_STATEMONITOR(
            object sender,
            ResponseSTATEMONITOREventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) { ApplicationLogger.Instance.Log("dist_STATEMONITOR received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log( agm.AGMName + ": STATEMONITOR: " +
                (e.Message.IsMonitoring ? "Monitoring" : "Not Monitoring") +
                ", " + e.Message.NumPasses.ToString() + " passes recorded.");
            agm.NumberOfPasses = e.Message.NumPasses;
            OnNMEASentenceReceived( agm, e.Message.Sentence );
            agm.evtMonitorStatDone.Set();
        }
        /// <summary>
        /// Only signals evtSetStreamDone, the handle also set by dist_AGMDAT. The reply's contents
        /// are not stored.
        /// </summary>
        public virtual void dist_STREAMSTAT(
            object sender,
            ResponseSTREAMSTATEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            OnNMEASentenceReceived( agm, e.Message.Sentence );
            if (agm == null) { ApplicationLogger.Instance.Log("dist_STREAMSTAT received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            agm.evtSetStreamDone.Set();
        }
        /// <summary>
        /// Records whether a sensor has tripped and raises TriggerReceived with a trigger type
        /// taken from the sensor name.
        /// </summary>
        public virtual void dist_SENSORSTAT(
            object sender,
            ResponseSENSORSTATEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) { ApplicationLogger.Instance.Log("dist_SENSORSTAT received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName + ": SENSORSTAT: Triggering: [" + e.Message.IsTripped.ToString() + "], Sensor: [" + e.Message.SensorName + "]");
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            agm.Triggering = e.Message.IsTripped;
            // Antenna_Trigger is the default. Only a name equal to "AGMAMR" after ToUpper, such as
            // "agmamr", becomes Magnetic_Trigger; "AGMANTVERT" or any unlisted name stays
            // Antenna_Trigger.
            TRIGGER_TYPE type = TRIGGER_TYPE.Antenna_Trigger;
            if (e.Message.SensorName.ToUpper() == "AGMAMR")
            { type = TRIGGER_TYPE.Magnetic_Trigger; }
            else if (e.Message.SensorName.ToUpper() == "AGMANTHORZ")
            { type = TRIGGER_TYPE.Antenna_Trigger; }
            else if (e.Message.SensorName.ToUpper() == "AGMANTVERT")
            { type = TRIGGER_TYPE.Antenna_Trigger; }
            

            OnTriggerReceived(agm, e, type);
        }
        /// <summary>
        /// Puts the AGM into FILE_TRANSFER_ERROR and saves the error text. Which wait handle it
        /// releases depends on the mode the AGM was in before the error.
        /// </summary>
        public virtual void dist_XFERERROR(
            object sender,
            ResponseXFERERROREventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) 
            { 
                ApplicationLogger.Instance.Log("dist_XFERERROR received - no specified AGM device", ApplicationLogger.Severity.WARNING); 
                return; 
            }
            string error = "Transfer Error: " + e.Message.Sentence;
            ApplicationLogger.Instance.Log(agm.AGMName + ": "+error, ApplicationLogger.Severity.ERROR);
            OnNMEASentenceReceived( agm, e.Message.Sentence );
            // The try covers the NMEA_XFERERRORReceived subscribers too, so an exception in one of
            // them is logged rather than passed back to the parser.
            try
            {
                // The switch reads the old mode before overwriting it. A command waiter
                // (NMEA_COMMANDS) is woken through evtResponseReceived, a transfer request through
                // evtFileTransferReady, and an active transfer or any other mode gets no handle.
                switch (agm.dataMode)
                {
                    case DATA_MODE.NMEA_COMMANDS:
                        agm.dataMode = DATA_MODE.FILE_TRANSFER_ERROR;
                        agm.TransferError = error;
                        agm.evtResponseReceived.Set();
                        break;
                    case DATA_MODE.FILE_TRANSFER_REQUEST:
                        agm.dataMode = DATA_MODE.FILE_TRANSFER_ERROR;
                        agm.TransferError = error;
                        agm.evtFileTransferReady.Set();
                        break;
                    case DATA_MODE.FILE_TRANSFER:
                        agm.dataMode = DATA_MODE.FILE_TRANSFER_ERROR;
                        agm.TransferError = error;
                        break;
                    default:
                        agm.dataMode = DATA_MODE.FILE_TRANSFER_ERROR;
                        agm.TransferError = error;
                        break;
                }
                if (NMEA_XFERERRORReceived != null)
                { NMEA_XFERERRORReceived(sender, e); }
            }
            catch (Exception ex) { ApplicationLogger.Instance.Log(ex.Message, ApplicationLogger.Severity.ERROR); }
        }
        /// <summary>
        /// Accepts the device's ready-to-transfer reply and records the announced file size, but
        /// only while a transfer request is pending.
        /// </summary>
        public virtual void dist_XFERREADY(
            object sender,
            ResponseXFERREADYEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) 
            { 
                ApplicationLogger.Instance.Log("Transfer Ready: no specified AGM device, file: " + e.Message.Filename, ApplicationLogger.Severity.WARNING); 
                return; 
            }
            ApplicationLogger.Instance.Log(agm.AGMName + ": XFERREADY");
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            // Waits at most one millisecond on evtFileTransferReady, and the result is not
            // checked. Processing continues whether or not the handle was signalled.
            agm.evtFileTransferReady.WaitOne(1);                                
                // A ready reply in any other mode is ignored. A late XFERREADY after an XFERERROR
                // (mode FILE_TRANSFER_ERROR) therefore neither changes fileSize nor signals the
                // handle.
                if (agm.dataMode == DATA_MODE.FILE_TRANSFER_REQUEST)
                {
                    ApplicationLogger.Instance.Log(agm.AGMName + ": AGM reported Filesize: Setting File Size to [" + e.Message.Filesize.ToString() + "]");
                    agm.fileSize = e.Message.Filesize;
                    agm.evtFileTransferReady.Set();
                }
                else
                {
                    ApplicationLogger.Instance.Log(agm.AGMName + ": Transfer Ready, but ignoring since AGM was not in file transfer request mode", ApplicationLogger.Severity.WARNING);
                }
            
        }
        /// <summary>
        /// Marks the end of one transfer and tells the download loop through ContinueDownload
        /// whether more data remains.
        /// </summary>
        public virtual void dist_XFERDONE(
            object sender,
            ResponseXFERDONEEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) 
            {  
                ApplicationLogger.Instance.Log("XFERDONE received - no specified AGM device", ApplicationLogger.Severity.WARNING); 
                return; 
            }
            ApplicationLogger.Instance.Log(agm.AGMName + ": XFERDONE");
            OnNMEASentenceReceived(agm,e.Message.Sentence);
            if (LogCommunicationSignals)
            {
                ApplicationLogger.Instance.Log(agm.AGMName + ": Transfer Done: " + agm.fileName + ": " + e.Message.ErrorMessage);
            }
            // Only the exact status "NOTCOMPLETE" asks for another round. "notcomplete", an empty
            // status or any other text all set ContinueDownload to false.
            if(e.Message.Status == "NOTCOMPLETE")
            {
                agm.ContinueDownload = true;
            }
            else
            {
                agm.ContinueDownload = false;
            }
            // The handle is set in both cases, so the waiter has to read ContinueDownload to know
            // whether to keep going.
            agm.evtFileTransferDone.Set();
        }
        /// <summary>
        /// Stores the identity from the IDENT reply and marks the AGM as in CONFIG_MODE.
        /// SetConfigMode then returns true at once for this AGM without sending anything.
        /// </summary>
        public virtual void dist_IDENT(
            object sender,
            ResponseIDENTEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            ApplicationLogger.Instance.Log(agm.AGMName + ": IDENT Response: " + e.Message.Sentence);
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            agm.AGMName = e.Message.Name;
            agm.FirmwareVersion = e.Message.Version.Trim();
            agm.Hardware = e.Message.HWRev.Trim();
            agm.Mode = AGMInfo.CONFIG_MODE;
            // Two handles are set, so code waiting for either the config reply or a generic
            // response is released.
            agm.evtConfigReceived.Set();
            agm.evtResponseReceived.Set();
        }
        /// <summary>
        /// The event fires before evtFSSuccessReceived is set, so subscribers finish before a
        /// waiter resumes.
        /// </summary>
        public virtual void dist_FSSUCCESS(
            object sender,
            ResponseFSSUCCESSEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            ApplicationLogger.Instance.Log(agm.AGMName + ": FSSUCCESS");
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            if (NMEA_FSSUCCESSReceived != null)
            { NMEA_FSSUCCESSReceived(sender, e); }
            agm.evtFSSuccessReceived.Set();
        }
        /// <summary>
        /// A file-system error also sets evtFSSuccessReceived, the same handle as success. A waiter
        /// cannot tell the two outcomes apart from the handle alone and has to check the event or
        /// the log.
        /// </summary>
        public virtual void dist_FSERROR(
            object sender,
            ResponseFSERROREventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            ApplicationLogger.Instance.Log(agm.AGMName + ": File System Error: " + e.Message.ErrorMessage, ApplicationLogger.Severity.ERROR);
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            if (agm == null) { ApplicationLogger.Instance.Log("dist_FSERROR received - no specified AGM device", ApplicationLogger.Severity.WARNING); }
            else { agm.evtFSSuccessReceived.Set(); }
            if (NMEA_FSERRORReceived != null)
            { NMEA_FSERRORReceived(sender, e); }
        }
        /// <summary>
        /// Each directory entry is only logged and forwarded to NMEA_FSDIRENTRYReceived. No listing
        /// is collected on the AGM.
        /// </summary>
        public virtual void dist_FSDIRENTRY(
            object sender,
            ResponseFSDIRENTRYEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            ApplicationLogger.Instance.Log(agm.AGMName + ": DIR ENTRY: " + e.Message.Sentence);
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            if (NMEA_FSDIRENTRYReceived != null)
            { NMEA_FSDIRENTRYReceived(sender, e); }
        }
        #region Additions: AGMSTATE,PING,CURRENTTIME,STREMASTATE,FLASHSTAT,FSDIRERROR,STATEHFP,WAKEALARMSTAT
        /// <summary>
        /// Stores the reported device state, then sets evtAGMStateReceived before raising the
        /// event.
        /// </summary>
        public virtual void dist_AGMSTATE(
            object sender, ResponseAGMSTATEEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) { ApplicationLogger.Instance.Log("dist_AGMSTATE received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName+": GETAGMSTATE: " + e.Message.State.ToString());
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            agm.AGMState = e.Message.State;
            agm.evtAGMStateReceived.Set();
            if(NMEA_AGMSTATEReceived != null)
            { NMEA_AGMSTATEReceived(sender, agm, e); }
        }
        /// <summary>
        /// A ping changes no AGM state. It only logs and notifies subscribers.
        /// </summary>
        public virtual void dist_PING(
            object sender, ResponsePINGEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) { ApplicationLogger.Instance.Log("dist_PING received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName + ": PING Received");
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            if (NMEA_AGMPingReceived != null)
            {                
                NMEA_AGMPingReceived(sender, agm, e); 
            }
        }
        /// <summary>
        /// Converts the age of the last GPS fix, in seconds, into TimeSinceLastGPSFix. This handler
        /// and the ones after it are not virtual, so a derived manager cannot override them.
        /// </summary>
        public void dist_CURRENTTIME(
            object sender, ResponseCURRENTTIMEEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) { ApplicationLogger.Instance.Log("dist_CURRENTTIME received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName+": CURRENTTIME Received: "+e.Message.CurrentGPSTime.ToString()+" (GPS), "+e.Message.CurrentGPSTime.ToString()+" (UTC), Age: "+e.Message.AgeOfLastFix.ToString());
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            // -1 is mapped to a zero TimeSpan. Any other value is read as seconds, so 90 becomes
            // 00:01:30 and another negative number gives a negative span.
            if(e.Message.AgeOfLastFix == -1)
            {
                agm.TimeSinceLastGPSFix = new TimeSpan(0);
            }
            else
            {
                agm.TimeSinceLastGPSFix = new TimeSpan(0,0,e.Message.AgeOfLastFix);
            }
            if (NMEA_CURRENTTIMEReceived != null)
            {
                NMEA_CURRENTTIMEReceived(sender, agm, e);
            }
        }        
        /// <summary>
        /// Forwards the flash-operation result to subscribers. Success and message are only logged.
        /// </summary>
        public void dist_FLASHSTAT(
            object sender, ResponseFLASHSTATEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) { ApplicationLogger.Instance.Log("dist_FLASHSTAT received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName + ": FLASHSTAT Received: Success: " + e.Message.Success.ToString() + " - " + e.Message.Message);
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            if (NMEA_FLASHSTATReceived != null)
            {
                NMEA_FLASHSTATReceived(sender, agm, e);
            }
        }
        /// <summary>
        /// Logs the directory error and forwards it. Unlike dist_FSERROR, it sets no handle.
        /// </summary>
        public void dist_FSDIRERROR(
            object sender, ResponseFSDIRERROREventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) { ApplicationLogger.Instance.Log("dist_FSDIRERROR received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName + ": FSDIRERROR Received: " + e.Message.Message);
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            if (NMEA_FSDIRERRORReceived != null)
            {
                NMEA_FSDIRERRORReceived(sender, e);
            }
        }
        /// <summary>
        /// Logs the hands-free state and error and forwards them to subscribers without storing
        /// them on the AGM.
        /// </summary>
        public void dist_STATEHFP(
            object sender,ResponseSTATEHFPEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) { ApplicationLogger.Instance.Log("dist_STATEHFP received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName + ": STATEHFP Received: " + e.Message.State.ToString() + ", ERROR: "+e.Message.Error);
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            if (NMEA_STATEHFPReceived != null)
            {
                NMEA_STATEHFPReceived(sender, agm, e);
            }
        }
        /// <summary>
        /// Turns the reported alarm day and time into a full DateTime on the AGM. The reply gives
        /// no month or year, so the code takes them from the local clock and moves one month ahead
        /// when needed.
        /// </summary>
        public void dist_WAKEALARMSTAT(
            object sender, ResponseWAKEALARMSTATEventArgs e)
        {
            AGMInfo agm = ((AGMStringDistributor)sender).agm;
            if (agm == null) { ApplicationLogger.Instance.Log("WAKEALARMSTAT received - no specified AGM device", ApplicationLogger.Severity.WARNING); return; }
            ApplicationLogger.Instance.Log(agm.AGMName + ": WAKEALARMSTAT Received: " + e.Message.AlarmDate.ToString() + " - "+e.Message.AlarmHour.ToString()+":"+e.Message.AlarmMinute.ToString()+":"+e.Message.AlarmSecond.ToString()+". Alarm Set: "+e.Message.AlarmSet.ToString());
            OnNMEASentenceReceived(agm, e.Message.Sentence);
            agm.WakeUpAlarmSet = e.Message.AlarmSet;
            // DateTime.MinValue stays as the result when no alarm is set or when the very first
            // date cannot be built.
            DateTime dtWakeAlarm = DateTime.MinValue;
            if (agm.WakeUpAlarmSet)
            {
                try
                {
                    DateTime dtNow = DateTime.Now;
                    // A day of 0 or below is raised to 1. A day past the month's end, for example
                    // 31 in April, makes the DateTime constructor throw.
                    int day = Math.Max(1, e.Message.AlarmDate);
                    int hour = e.Message.AlarmHour;
                    int minute = e.Message.AlarmMinute;
                    int second = e.Message.AlarmSecond;
                    // The alarm is first placed in the current local month and year.
                    dtWakeAlarm = new DateTime(dtNow.Year, dtNow.Month, day, hour, minute, second);
                    if (dtWakeAlarm < dtNow)
                    {
                        // Since the date and the time (only the time combined) must be in the future, it is possible that
                        // the date at this point in time to be in the past ie. when now is December 31 at 23:45 and the
                        // alarm is set for January 1 at 00:30.  
                        int month = dtWakeAlarm.Month;
                        // Rollover example: at December 31, 23:45, an alarm for day 1 at 00:30
                        // first gives December 1 00:30, which is in the past. Month 13 wraps to
                        // January of the next year.
                        int year = dtWakeAlarm.Year;
                        month++;
                        if (month > 12)
                        {
                            month = 1;
                            year++;
                        }
                        // If this second date is invalid, for example day 30 when the next month
                        // is February, the throw leaves dtWakeAlarm at the first, already past
                        // date instead of MinValue.
                        dtWakeAlarm = new DateTime(year, month, day, e.Message.AlarmHour, e.Message.AlarmMinute, e.Message.AlarmSecond);
                    }
                }
                catch (Exception) { ApplicationLogger.Instance.Log("Failed to calculate wake up alarm date from: "+e.Message.Sentence, ApplicationLogger.Severity.ERROR); }
            }
            // Assigned outside the try, so WakeUpTime is always updated, with MinValue or the last
            // date that was built.
            agm.WakeUpTime = dtWakeAlarm;
            // Set before the event fires, in the same order as the state and battery handlers.
            agm.evtWakeUpStatReceived.Set();
            if (NMEA_WAKEALARMSTATReceived != null)
            {
                NMEA_WAKEALARMSTATReceived(sender, agm, e);
            }
        }
        #endregion
        #endregion

        #region methods - public
        /// <summary>
        /// Adds the specified agm to the cache of AGMs
        /// </summary>
        /// <param name="agm">the agm to add</param>
        public virtual void AddAGMToCache(AGMInfo agm)
        {
            // List.Contains compares with Equals, so adding the same AGM twice does not attach a
            // second set of handlers and each reply is handled once.
            if (!AGMList.Contains(agm))
            {
                AGMList.Add(agm);
                // These AGM-level events are forwarded through the manager's own raisers, so
                // subscribers of the manager hear from every cached device.
                agm.FilePacketReceived += new FilePacketReceivedHandler(OnAGMFilePacketReceived);
                agm.DataReceivedOnPort += new FilePacketReceivedHandler(OnAGMDataReceived);
                agm.DataSentOnPort += new FilePacketReceivedHandler(OnAGMDataSent);
                agm.PacketReceived+=new PacketReceivedHandler(OnPacketReceived);
                // Each parser distributor event is bound to its dist_ handler; this is the only
                // place replies from this AGM get connected to the manager.
                agm.parser.NewString.DistributeAGMDAT += new ResponseAGMDATHandler(dist_AGMDAT);
                agm.parser.NewString.DistributeDETECTINFO += new ResponseDETECTINFOHandler(dist_DETECTINFO);
                agm.parser.NewString.DistributeDISCONNECTACK += new ResponseDISCONNECTACKHandler(dist_DISCONNECTACK);
                agm.parser.NewString.DistributePARAM += new ResponsePARAMHandler(dist_PARAM);
                agm.parser.NewString.DistributeDEFAULT += new ResponseDEFAULTHandler(dist_DEFAULT);
                agm.parser.NewString.DistributePOWERSTAT += new ResponsePOWERSTATHandler(dist_POWERSTAT);
                agm.parser.NewString.DistributeSTATEBATTERY += new ResponseSTATEBATTERYHandler(dist_STATEBATTERY);
                agm.parser.NewString.DistributeSTATEGPS += new ResponseSTATEGPSHandler(dist_STATEGPS);
                agm.parser.NewString.DistributeSTATERTCTIME += new ResponseSTATERTCTIMEHandler(dist_STATERTCTIME);
                agm.parser.NewString.DistributeSTATEGPSFIX += new ResponseSTATEGPSFIXHandler(dist_STATEGPSFIX);
                agm.parser.NewString.DistributeSTATEINAND += new ResponseSTATEINANDHandler(dist_STATEINAND);
                agm.parser.NewString.DistributeSTATEMONITOR += new ResponseSTATEMONITORHandler(dist_STATEMONITOR);
                agm.parser.NewString.DistributeSTREAMSTAT += new ResponseSTREAMSTATHandler(dist_STREAMSTAT);
                agm.parser.NewString.DistributeSENSORSTAT += new ResponseSENSORSTATHandler(dist_SENSORSTAT);
                agm.parser.NewString.DistributeFSERROR += new ResponseFSERRORHandler(dist_FSERROR);
                agm.parser.NewString.DistributeFSDIRENTRY += new ResponseFSDIRENTRYHandler(dist_FSDIRENTRY);
                agm.parser.NewString.DistributeFSSUCCESS += new ResponseFSSUCCESSHandler(dist_FSSUCCESS);
                agm.parser.NewString.DistributeIDENT += new ResponseIDENTHandler(dist_IDENT);
                agm.parser.NewString.DistributeXFERERROR += new ResponseXFERERRORHandler(dist_XFERERROR);
                agm.parser.NewString.DistributeXFERREADY += new ResponseXFERREADYHandler(dist_XFERREADY);
                agm.parser.NewString.DistributeXFERDONE += new ResponseXFERDONEHandler(dist_XFERDONE);
                agm.parser.NewString.DistributeAGMSTATE += new ResponseAGMSTATEHandler(dist_AGMSTATE);
                agm.parser.NewString.DistributePING += new ResponsePINGHandler(dist_PING);
                agm.parser.NewString.DistributeCURRENTTIME += new ResponseCURRENTTIMEHandler(dist_CURRENTTIME);
                agm.parser.NewString.DistributeFLASHSTAT += new ResponseFLASHSTATHandler(dist_FLASHSTAT);
                agm.parser.NewString.DistributeFSDIRERROR += new ResponseFSDIRERRORHandler(dist_FSDIRERROR);
                agm.parser.NewString.DistributeSTATEHFP += new ResponseSTATEHFPHandler(dist_STATEHFP);
                agm.parser.NewString.DistributeWAKEALARMSTAT += new ResponseWAKEALARMSTATHandler(dist_WAKEALARMSTAT);
            }
        }

        /// <summary>
        /// Removes the specified agm from the cache.
        /// </summary>
        /// <param name="agm">the agm to remove</param>
        public virtual void RemoveAGMFromCache(AGMInfo agm)
        {
            // Does nothing for an AGM that is not in the list, so handlers are detached only from
            // AGMs that were attached through AddAGMToCache.
            if (AGMList.Contains(agm))
            {
                // Removing with a new delegate instance works because delegates compare equal when
                // target and method match.
                agm.FilePacketReceived -= new FilePacketReceivedHandler(OnAGMFilePacketReceived);
                agm.DataReceivedOnPort -= new FilePacketReceivedHandler(OnAGMDataReceived);
                agm.DataSentOnPort -= new FilePacketReceivedHandler(OnAGMDataSent);
                agm.PacketReceived -= new PacketReceivedHandler(OnPacketReceived);
                agm.parser.NewString.DistributeAGMDAT -= new ResponseAGMDATHandler(dist_AGMDAT);
                agm.parser.NewString.DistributeDETECTINFO -= new ResponseDETECTINFOHandler(dist_DETECTINFO);
                agm.parser.NewString.DistributeDISCONNECTACK -= new ResponseDISCONNECTACKHandler(dist_DISCONNECTACK);
                agm.parser.NewString.DistributePARAM -= new ResponsePARAMHandler(dist_PARAM);
                agm.parser.NewString.DistributeDEFAULT -= new ResponseDEFAULTHandler(dist_DEFAULT);
                agm.parser.NewString.DistributePOWERSTAT -= new ResponsePOWERSTATHandler(dist_POWERSTAT);
                agm.parser.NewString.DistributeSTATEBATTERY -= new ResponseSTATEBATTERYHandler(dist_STATEBATTERY);
                agm.parser.NewString.DistributeSTATEGPS -= new ResponseSTATEGPSHandler(dist_STATEGPS);
                agm.parser.NewString.DistributeSTATERTCTIME -= new ResponseSTATERTCTIMEHandler(dist_STATERTCTIME);
                agm.parser.NewString.DistributeSTATEGPSFIX -= new ResponseSTATEGPSFIXHandler(dist_STATEGPSFIX);
                agm.parser.NewString.DistributeSTATEINAND -= new ResponseSTATEINANDHandler(dist_STATEINAND);
                agm.parser.NewString.DistributeSTATEMONITOR -= new ResponseSTATEMONITORHandler(dist_STATEMONITOR);
                agm.parser.NewString.DistributeSTREAMSTAT -= new ResponseSTREAMSTATHandler(dist_STREAMSTAT);
                agm.parser.NewString.DistributeSENSORSTAT -= new ResponseSENSORSTATHandler(dist_SENSORSTAT);
                agm.parser.NewString.DistributeFSERROR -= new ResponseFSERRORHandler(dist_FSERROR);
                agm.parser.NewString.DistributeFSDIRENTRY -= new ResponseFSDIRENTRYHandler(dist_FSDIRENTRY);
                agm.parser.NewString.DistributeFSSUCCESS -= new ResponseFSSUCCESSHandler(dist_FSSUCCESS);
                agm.parser.NewString.DistributeIDENT -= new ResponseIDENTHandler(dist_IDENT);
                agm.parser.NewString.DistributeXFERERROR -= new ResponseXFERERRORHandler(dist_XFERERROR);
                agm.parser.NewString.DistributeXFERREADY -= new ResponseXFERREADYHandler(dist_XFERREADY);
                agm.parser.NewString.DistributeXFERDONE -= new ResponseXFERDONEHandler(dist_XFERDONE);
                agm.parser.NewString.DistributeAGMSTATE -= new ResponseAGMSTATEHandler(dist_AGMSTATE);
                agm.parser.NewString.DistributePING -= new ResponsePINGHandler(dist_PING);
                agm.parser.NewString.DistributeCURRENTTIME -= new ResponseCURRENTTIMEHandler(dist_CURRENTTIME);
                agm.parser.NewString.DistributeFLASHSTAT -= new ResponseFLASHSTATHandler(dist_FLASHSTAT);
                agm.parser.NewString.DistributeFSDIRERROR -= new ResponseFSDIRERRORHandler(dist_FSDIRERROR);
                agm.parser.NewString.DistributeSTATEHFP -= new ResponseSTATEHFPHandler(dist_STATEHFP);
                agm.parser.NewString.DistributeWAKEALARMSTAT -= new ResponseWAKEALARMSTATHandler(dist_WAKEALARMSTAT);
                // The AGM leaves the list only after all its handlers are detached, so no reply
                // can reach this manager for an AGM no longer listed.
                AGMList.Remove(agm);

            }
        }

        /// <summary>
        /// Starts the process of discovering AGM devices.
        /// This should get called over and over until FindOver
        /// returns true.
        /// </summary>
        public virtual bool StartAGMDiscovery()
        {
            // In this class, starting discovery only raises AGMDiscoveryStarted and reports
            // success. A derived manager does the actual search.
            OnAGMDiscoveryStarted(this);
            return true;
        }
        /// <summary>
        /// Stops the process of discovering AGM devices.
        /// </summary>
        public virtual bool StopAGMDiscovery()
        {
            // Stopping raises AGMDiscoveryCompleted, which also clears the user-refresh flag.
            OnAGMDiscoveryCompleted(this);
            return true;
        }
        /// <summary>
        /// True from a Refresh call until the next AGMDiscoveryCompleted is raised.
        /// </summary>
        public bool UserRefreshed { get { return _userRefresh; } }
        /// <summary>
        /// Reentrant.  Call this to "keep" the manager active.
        /// </summary>
        /// <returns>Returns FALSE is the method execution was stopped by the user, TRUE otherwise</returns>
        public virtual bool Refresh()
        {
            // The base version only records that the user asked for a refresh and returns false.
            _userRefresh = true;
            return false;
        }

        /// <summary>
        /// Sets the AGM into "Configuration" mode by sending
        /// the text which tells the AGM to be in config mode,
        /// then waiting for the IDENT response.
        /// </summary>
        /// <param name="agm">the AGM you want to send to config mode</param>
        /// <returns>True if the AGM responds in time and sends a IDENT, false otherwise.</returns>
        public virtual bool SetConfigMode(AGMInfo agm)
        {
            // An AGM already marked CONFIG_MODE by an earlier IDENT reply skips the send.
            if (agm.Mode == AGMInfo.CONFIG_MODE) { return true; }
            // Sends through the string overload, which appends CRLF and ASCII-encodes. In this
            // class it ends in the base byte SendCommand, which returns false.
            return SendCommand(agm, "Config Utility", true);
        }
        /// <summary>
        /// Attempts to Connect to the specified AGM device.  You MUST call
        /// ClosePort if OpenPort returns true!
        /// </summary>
        /// <param name="agm">the AGM to attempt to communicate with.</param>
        /// <returns></returns>
        public virtual bool OpenPort(AGMInfo agm)
        { return false; }
        /// <summary>
        /// Closes the comport (if open) for the specified AGM.
        /// </summary>
        /// <param name="agm">the AGM to close the comport for</param>
        /// <returns></returns>
        public virtual bool ClosePort(AGMInfo agm)
        { return false; }
        /// <summary>
        /// Closes comport for ALL AGMs in the AGM list
        /// </summary>
        public virtual void CloseAllPorts()
        {
            // Closes every known port, logging each failure so that one bad port does not stop the
            // rest.
            try
            {
                // Copying the list first means a ClosePort override may remove the AGM from
                // AGMList without breaking enumeration; changing a List during foreach throws
                // InvalidOperationException.
                List<AGMInfo> l = new List<AGMInfo>();
                foreach (AGMInfo agm in AGMList)
                {
                    l.Add(agm);
                }
                foreach (AGMInfo agm in l)
                {
                    // The inner try keeps one failing ClosePort from skipping the AGMs after it in
                    // the copy.
                    try
                    {
                        ClosePort(agm);
                    }
                    catch (Exception ex)
                    {
                        ApplicationLogger.Instance.Log("Failed to close port for: " + agm.AGMName + ": " + ex.Message, ApplicationLogger.Severity.ERROR);
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.Log("Failed to close all ports: " + ex.Message, ApplicationLogger.Severity.ERROR);
            }
        }
        
        /// <summary>
        /// Sends the given text as an NMEA command to the specified device.
        /// </summary>
        /// <param name="agm">the device where the data should go to</param>
        /// <param name="cmd">the NMEA command to send</param>
        /// <returns>Returns TRUE if the command was transfered, FALSE otherwise.</returns>
        public bool SendCommand(AGMInfo agm, string cmd)
        {
            // The one-argument form always waits for a response.
            return SendCommand(agm,cmd,true);
        }
        public bool SendCommand(AGMInfo agm, string cmd, bool waitForResponse)
        {
            // CRLF is added only when missing: "IDENT" becomes "IDENT\r\n", while "IDENT\r\n" is
            // left as is. ASCII encoding turns any non-ASCII character into '?'.
            if (!cmd.EndsWith("\r\n")) { cmd += "\r\n"; }
            byte[] buf = new ASCIIEncoding().GetBytes(cmd);
            return SendCommand(agm, buf, waitForResponse);
        }
        public bool SendCommand(AGMInfo agm, byte[] cmd)
        {
            // The byte form without a flag also waits for a response.
            return SendCommand(agm, cmd, true);
        }
        public virtual bool SendCommand(AGMInfo agm, byte[] cmd, bool waitForResponse)
        {
            // The base class cannot send, so every call here logs an error and returns false. A
            // derived transport manager overrides this.
            ApplicationLogger.Instance.Log("AGMInfo: Base SendCommand Called!", ApplicationLogger.Severity.ERROR);
            return false;                
        }
        public virtual bool UserChooseAGM()
        {   
            // Like the base SendCommand, this logs an error and returns false until a derived
            // manager overrides it.
            ApplicationLogger.Instance.Log("AGMInfo: Base UserChooseAGM Called!", ApplicationLogger.Severity.ERROR);
            return false;
        }
        public virtual void Dispose()
        {
            // Ports are closed before each AGM's Cleanup, and the list is cleared only after all
            // of them have been cleaned up.
            this.CloseAllPorts();
            foreach (AGMInfo info in AGMList)
            {
                info.Cleanup();
            }
            AGMList.Clear();
        }
        public virtual void Cancel(bool b)
        {
            // Only stores the flag in _Cancel. This class does not check it; derived managers
            // decide how a cancel is applied.
            _Cancel = b;
        }
        #endregion
    }
}
