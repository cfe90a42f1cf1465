using System;
using System.IO;
using WelreRex.Logging;
using Franson.BlueTools;
using NMEAToolkit.Response;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using Infragistics.Win.UltraWinTree;
using ArmadilloWizardLib.Data;

namespace ArmadilloWizardLib.Comm
{

    /// <summary>
	/// General interface for a data line driver between the Wizard app and the AGM device.
	/// </summary>
    public class AGMInfo
    {
		#region Data members
				
		public static byte SOH = 0x01;
        public static byte STX = 0x02;
        public static byte EOT = 0x04;
        public static byte ACK = 0x06;
        public static byte NAK = 0x15;
        public static byte CAN = 0x18;
        public static byte CTRLZ = 0x1A;
        public static byte USE_CRC = 0x43;
        
		/// <summary>
		/// The XMODEM-1K header is the start byte, the block number and the complemented block
		/// number, which makes 3 bytes.
		/// </summary>
		public static int  XMODEM_1K_HEADER_SIZE = 3;
        /// <summary>
        /// A 2-byte CRC-16 follows each 1024-byte block when the receiver asked for CRC mode with
        /// USE_CRC ('C').
        /// </summary>
        public static int XMODEM_1K_CHECKSUM_SIZE = 2;
        public static int XMODEM_1K_PACKET_SIZE = 1024;
        /// <summary>
        /// Worked size of one XMODEM-1K frame buffer: 1024 data bytes + 3 header bytes + 2 CRC
        /// bytes = 1029 bytes. Changing any of the three sizes changes this total, so buffers
        /// allocated from it must be reallocated too.
        /// </summary>
        public static int BUF_SIZE = XMODEM_1K_PACKET_SIZE + XMODEM_1K_HEADER_SIZE + XMODEM_1K_CHECKSUM_SIZE;

		static public string CONFIG_MODE = "Config Utility";

		bool _StillAlive = true;
		/// <summary>
		/// This is true if the file download/upload is in the midst of reading data.
		/// </summary>
		bool _readStarted = false;
		
		/// <summary>
		/// This allows us to signal a file transfer to be performed. Because the modem must initiate the transfer, we need to have events to pause 
		///		execution solely for the purpose of waiting for the next chunk of data.
		/// </summary>
		public AutoResetEvent evtFileTransferReady = new AutoResetEvent(false);
		/// <summary>
		/// This allows us to find out when a file transfer is done.
		/// </summary>
		public AutoResetEvent evtFileTransferDone = new AutoResetEvent(false);
		/// <summary>
		/// This event is triggered after a monitor, stop or set command is sent, and a stat command is processed.
		/// </summary>
		public AutoResetEvent evtMonitorStatDone = new AutoResetEvent(false);
		/// <summary>
		/// This event is triggered after a set command is sent, and a stat command is processed (to test if it was successful).
		/// </summary>
		public AutoResetEvent evtSetStreamDone = new AutoResetEvent(false);
		/// <summary>
		/// This event is triggered when a standard command or response is received.
		/// </summary>
		public AutoResetEvent evtResponseReceived = new AutoResetEvent(false);
		/// <summary>
		/// Reset automatically after releasing a single waiting thread, like the other
		/// AutoResetEvents here.
		/// </summary>
		public AutoResetEvent evtFSSuccessReceived = new AutoResetEvent(false);
		/// <summary>
		/// This event is triggered when a stat command is successfully processed (full range of variables).
		/// </summary>
		public AutoResetEvent evtAGMStateReceived = new AutoResetEvent(false);
		/// <summary>
		/// This event is triggered when a WU stat command is successfully processed (punted from Monitor/Idle).
		/// </summary>
		public AutoResetEvent evtWakeUpStatReceived = new AutoResetEvent(false);
		/// <summary>
		/// This event is triggered when a config command has been sent.
		/// </summary>
		public AutoResetEvent evtConfigReceived = new AutoResetEvent(false);
		/// <summary>
		/// This event is triggered when a finfo command has resulted in a response.
		/// </summary>
		public AutoResetEvent evtStateINANDReceived = new AutoResetEvent(false);

		string _TransferError = "";
		public string TransferError
		{
			get {return _TransferError;}
			set {_TransferError = value;}
		}

		public List <UltraTreeNode> nodes = new List<UltraTreeNode>();

		// for tracking the file download
		public BinaryWriter rcvWriter = null;
		DATA_MODE _dataMode = DATA_MODE.NMEA_COMMANDS;
		/// <summary>
		/// COMMAND_MODE is for using special commands, other than the AGM-formatted commands. TERMINAL_MODE is for piping all incoming
		///		data straight to the windows control.
		/// </summary>
		public DATA_MODE dataMode
		{
			get {return _dataMode;}
			// Switching data mode clears any earlier transfer error, so read TransferError before
			// changing the mode.
			set {_dataMode = value; TransferError = "";}
		}

		string _filename = "";
		public string fileName
		{
			get {return _filename;}
			// Setting a new file name resets evtFileTransferReady. This way a signal left over
			// from an earlier transfer cannot release the wait for the new one, so set the name
			// before starting the transfer.
			set {_filename = value; evtFileTransferReady.Reset(); }
		}

		int _fileSize = 0;
		/// <summary>
		/// The total size of the file being transferred
		/// </summary>
		public int fileSize 
		{
			get {return _fileSize;}
			// Setting the size starts a fresh transfer: the byte counter goes back to 0 and resume
			// is turned off. Set ContinueDownload and FileBytesReceivedSoFar after this, never
			// before, or they are lost.
			set {_fileSize = value; _fileBytesSoFar = 0;_continueDownload = false;}
		}

		double _lastTransferRate = 0;
		/// <summary>
		/// The most recent transfer rate (in bytes per second)
		/// </summary>
		public double LastTransferRate
		{
			get {return _lastTransferRate;}
			set {_lastTransferRate = value;}
		}

		string _remoteFilePath = "";
		/// <summary>
		/// The checked file name on the remote machine to send/receive.
		/// </summary>
		public string RemoteFilePath
		{
			get {return _remoteFilePath;}
			set {_remoteFilePath = value;}
		}

		int _fileBytesSoFar = 0;
		public int FileBytesReceivedSoFar
		{
			get {return _fileBytesSoFar;}
			set {_fileBytesSoFar = value;}
		}

		bool _continueDownload = false;
		public bool ContinueDownload
		{
			get {return _continueDownload;}
			set {_continueDownload = value;}
		}
		
		bool _validLease = false;
		public bool ValidLease
		{
			get {return _validLease;}
			set {_validLease = value;}
		}

		bool _leaseExpiringWithinOneWeek = false;
		/// <summary>
		/// This is here so that if a lease is expiring within a week, we warn the user about the number
		/// of days remaining on the saved job lease.  Without it we would warn the user about an expiring
		/// lease (in less than a week) several times. 
		/// </summary>
		public bool LeaseExpiringWithinOneWeek
		{
			get {return _leaseExpiringWithinOneWeek;}
			set {_leaseExpiringWithinOneWeek = value;}

		}

		string _validLeaseError = "";
		public string ValidLeaseError
		{
			get {return _validLeaseError;}
			set {_validLeaseError = value;}
		}

		bool _logCommPackets = false;
		/// <summary>
		/// True when logging communication packets
		/// </summary>
		public bool LogCommunicationPackets {get{return _logCommPackets;}set{_logCommPackets = value;}}
		#endregion

		public AGMInfo()
		{
			_Parser = new NMEAToolkit.NMEAParser();
			// The distributor gets a reference to this object so parsed sentences can write back
			// into its properties. This is why the parser must be created before any data arrives.
			_Parser.NewString = new AGMStringDistributor(this);
		}

		/// <summary>
		/// Converts a packet (byte array) to a string representation. 
		/// </summary>
		/// <param name="buf">byte buffer to convert.</param>
		/// <param name="buflen">the total length of the buffer.</param>
		/// <param name="string_limit">the number of bytes to convert to a string. This prevents really long log lines.</param>
		/// <param name="one_line">True for all on one line with one space separator.</param>
		/// <returns>a string representation of the byte array, with the non-printable characters taken out, and the printable ones replacing it.</returns>
		public string _PacketToString(byte[] buf, int buflen, int string_limit, bool one_line)
		{
			// Clamps the printed text to the buffer length so GetString never reads past buflen.
			// For example, a 10-byte packet with string_limit 200 prints 10 characters.
			if (string_limit > buflen) string_limit = buflen;

			// Repeats the clamp above and has the same effect; string_limit can never exceed
			// buflen after these lines.
			if (buflen < string_limit) 	string_limit = buflen;

			string ret = "Packet Len: " + buflen.ToString();
			if (!one_line)
				ret += "\n------------------------------\n";
			else
				ret += ": ";

			int temp=0;
			// temp is always 0, so this block always runs and the hex dump is never skipped.
			if (temp == 0)
			{
				// The hex dump shows at most the first 20 bytes, whatever string_limit is, and
				// stops early for packets shorter than 20 bytes.
				for (int i = 0; i < 20 && i < buflen; i++)
				{
					ret += String.Format("{0:x2} ", buf[i]);
				}
				ret += ": ";
				string temp_str;
				ASCIIEncoding converter = new ASCIIEncoding();
				// ASCII decoding turns every byte above 0x7F into '?', so binary payloads show up
				// as question marks in the text part.
				temp_str = converter.GetString(buf, 0, string_limit);
				temp_str = temp_str.Replace('\n', ' ');
				temp_str = temp_str.Replace('\r', ' ');
				// When the header, hex and text together would exceed 30000 characters, the text
				// part is dropped entirely rather than cut, and only the length and hex dump are
				// returned.
				if (ret.Length + temp_str.Length > 30000)
				{
					ApplicationLogger.Instance.Log("^ Packet String too long... truncating");
					return ret;
				}

				ret += temp_str;
			}
			return ret;
		}

		public string _PacketToString(byte[] buf, int len)
		{
			// Shorthand that converts the whole packet on multiple lines, with no string limit
			// beyond the packet length itself.
			return _PacketToString(buf, len, len, false);
		}
		#region NMEA Events, Processors, and Protocol


		#region NMEA Event Handlers
		/// <summary>
		/// Decodes the incoming bytes as ASCII and feeds them to the NMEA parser. The parser's
		/// NewString handler, set in the constructor, then updates this object.
		/// </summary>
		protected void _ParseNMEAData(byte[] buffer, int len)
		{
			if (LogCommunicationPackets)
			{
				// Copies only the first len bytes so the log shows the received data and not
				// whatever stale bytes follow it in a reused receive buffer.
				byte[] temp = new byte[len];
				Buffer.BlockCopy(buffer, 0, temp, 0, len);
				ApplicationLogger.Instance.Log(AGMName + ": NMEA Incoming: " + _PacketToString(temp, temp.Length));
			}

			ASCIIEncoding converter = new ASCIIEncoding();
			string buf_str = converter.GetString(buffer, 0, len);
			parser.ParseData(buf_str);
			// Counts how many calls have been parsed since the last forced change notification.
			_msgcount ++;

			// Listeners are notified after every 21st packet, even when no property setter fired,
			// so displays refresh periodically during heavy traffic. The counter is reset only
			// here.
			if (_msgcount > 20)
			{
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);

				_msgcount = 0;
			}
		}
		int _msgcount = 0;
		#endregion
		NMEAToolkit.NMEAParser _Parser;
		public NMEAToolkit.NMEAParser parser { get { return _Parser; } }
		#endregion
		
		#region Basic unit parameters
		bool _Triggering = false;
		public bool Triggering
		{
			get {return _Triggering;}
			// Triggering, NumberOfPasses and Mode do not raise AGMInfoChanged, so listeners only
			// see them after another change or the periodic notification from parsing.
			set{_Triggering = value;}
		}

		/// <summary>
		/// -1 means not yet known. The int settings below that start at -1 use the same convention
		/// until the device reports them.
		/// </summary>
		int _NumberOfPasses = -1;
		public int NumberOfPasses
		{
			get {return _NumberOfPasses;}
			set {_NumberOfPasses = value;}
		}

		string _Mode = "";
		public string Mode
		{
			get {return _Mode;}
			set {_Mode = value;}
		}

		string _JobName = "";
		public string JobName
		{
			get {
				return _JobName;
			}
			set {
					_JobName = value;
					// Each notifying setter raises AGMInfoChanged synchronously on the caller's
					// thread, which is often the parser's receive thread. Handlers that touch
					// Windows Forms controls must marshal to the UI thread.
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
			}
		}

		/// <summary>
		/// double.MinValue marks the offset as not yet received from the device. It is different
		/// from a real offset of 0 hours.
		/// </summary>
		double _TimeOffset = double.MinValue;
		/// <summary>
		/// The time difference from UTC, in hours.
		/// </summary>

		public double TimeOffset
		{
			get {return _TimeOffset;}
			set
			{
				_TimeOffset = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}
			
		string _SiteName = "";
		public string SiteName
		{
			get {return _SiteName;}
			set {
					_SiteName = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}
		string _SiteComments = "";
		public string SiteComments
		{
			get {return _SiteComments;}
			// Unlike SiteName, this setter does not raise AGMInfoChanged.
			set {_SiteComments = value;}
		}


		string _AGMName = "";
		public string AGMName
		{
			get {return _AGMName;}
			set {
					_AGMName = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		string _FactoryID = "";
		public string FactoryID
		{
			get {return _FactoryID;}
			set {
					_FactoryID = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		string _BTName = "";
		public string BTName
		{
			get {return _BTName;}
			// Does not raise AGMInfoChanged.
			set {_BTName = value;}
		}

		double _BatteryVoltage = 0;
		public double BatteryVoltage
		{
			get {return _BatteryVoltage;}
			set {
					_BatteryVoltage = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		bool _PowerState = false;
		public bool PowerState
		{
			get {return _PowerState;}
			set {
					_PowerState = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		/// <summary>
		/// Holds "Unknown" until the device reports a state.
		/// </summary>
		string _GPSState = "Unknown";
		/// <summary>
		/// One of "Hardware Failure", "Activating", "GPS Ready", "Acquiring", "Lost",
		/// or "Active".
		/// </summary>
		public string GPSState
		{
			get {return _GPSState;}
			set {
					_GPSState = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		/// <summary>
		/// Replacing the whole GPSInfo object raises AGMInfoChanged, but changing fields inside it
		/// does not.
		/// </summary>
		ArmadilloWizardLib.Data.ArmadilloPassFile.GPSInfo _GPSInfo = new ArmadilloWizardLib.Data.ArmadilloPassFile.GPSInfo();
		public ArmadilloWizardLib.Data.ArmadilloPassFile.GPSInfo GPSInfo
		{
			get {return _GPSInfo;}
			set {
					_GPSInfo = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		long _DiskSize = 0;
		public long DiskSize
		{
			get {return _DiskSize;}
			set {
					_DiskSize = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		long _DiskSpaceRemaining = 0;
		public long DiskSpaceRemaining
		{
			get {return _DiskSpaceRemaining;}
			set {
					_DiskSpaceRemaining = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		string _FirmwareVersion = "";
		public string FirmwareVersion
		{
			get {return _FirmwareVersion;}
			set {
					_FirmwareVersion = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		AGMSTATE.AGMSTATEENUM _AGMState = AGMSTATE.AGMSTATEENUM.Powerdown;
		public AGMSTATE.AGMSTATEENUM AGMState
		{
			get {return _AGMState;}
			set {
					_AGMState = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		bool _TriggersOnMFL = true;
		public bool TriggersOnMFL
		{
			get {return _TriggersOnMFL;}
			set {
					_TriggersOnMFL = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		bool _TriggersOnAntennaH = true;
		public bool TriggersOnAntennaH
		{
			get {return _TriggersOnAntennaH;}
			set {
					_TriggersOnAntennaH = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		bool _TriggersOnAntennaV = true;
		public bool TriggersOnAntennaV
		{
			get {return _TriggersOnAntennaV;}
			set {
					_TriggersOnAntennaV = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		bool _TriggersOnAntennaE = true;
		public bool TriggersOnAntennaE
		{
			get {return _TriggersOnAntennaE;}
			set {
					_TriggersOnAntennaE = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}
		string _BootLoaderVersion = "";
		public string BootLoaderVersion
		{
			get {return _BootLoaderVersion;}
			set {
					_BootLoaderVersion = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		string _Hardware = "";
		public string Hardware
		{
			get {return _Hardware;}
			set {
					_Hardware = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		TimeSpan _TimeSinceLastGPSFix = new TimeSpan(0);
		public TimeSpan TimeSinceLastGPSFix
		{
			get {return _TimeSinceLastGPSFix;}
			set {
					_TimeSinceLastGPSFix = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		/// <summary>
		/// This is the number of seconds that after a locker alert, the rover will wait
		/// before starting data logging.
		/// </summary>
		int _AutoMonitorDelay = -1;
		public int AutoMonitorDelay
		{
			get {return _AutoMonitorDelay;}
			set {
					_AutoMonitorDelay = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		/// <summary>
		/// All cut off frequencies must be greater than this (in hz).
		/// </summary>
		float _CutOffFrequency = -1;
		public float CutOffFrequency
		{
			get {return _CutOffFrequency;}
			set {
					_CutOffFrequency = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		/// <summary>
		/// This doesn't have to wait for a trigger alert to start data logging. (Bluetooth comm still must be established)
		/// </summary>
		bool _MonitorImmediatelyOnStartup = true;
		public bool MonitorImmediatelyOnStartup
		{
			get {return _MonitorImmediatelyOnStartup;}
			set {
					_MonitorImmediatelyOnStartup = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		/// <summary>
		/// Mode of wake-up time determination, only if no webservice address is supplied, which is waiting to turn on
		/// GPS until a locker alert. False for a specific time, true for a relative time from the start of the monitor command.
		/// </summary>
		bool _MonitorMainTask = true;
		public bool MonitorMainTask
		{
			get {return _MonitorMainTask;}
			set {
					_MonitorMainTask = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		/// <summary>
		/// This allows the rover to not do a data logging session with no GPS fix.
		/// </summary>
		bool _RequireValidGPSToMonitor = true;
		public bool RequireValidGPSToMonitor
		{
			get {return _RequireValidGPSToMonitor;}
			set {
					_RequireValidGPSToMonitor = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		/// <summary>
		/// This is the standard interval of time between graceful shutdowns needed to
		/// sync the RTC and GPS-derived datetimes.
		/// </summary>
		int _RTCStaleTime = -1;
		public int RTCStaleTime
		{
			get {return _RTCStaleTime;}
			set {
					_RTCStaleTime = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		int _TimeTooStale = -1;
		/// <summary>
		/// This is the maximum amount of time before an error will be triggered that the
		/// time hasn't been sync'd on a graceful shutdown. This acts as a GPS lock timeout
		/// in data logging mode.
		/// </summary>

		public int RTCTooStale
		{
			get {return _TimeTooStale;}
			set {
					_TimeTooStale = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}


		/// <summary>
		/// This is the amount of time that the AGM will keep the GPS on to try and collect a fix for the
		/// internal RTC.  Once this time has ellapsed, the GPS will be shut off until the next "startup".
		/// </summary>
		int _GPSKeepTryingTime = -1;
		public int GPSKeepTryingTime
		{
			get {return _GPSKeepTryingTime;}
			set {
					_GPSKeepTryingTime = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		/// <summary>
		/// This is the number of seconds between checks of the GPS for a lock during the time alloted
		/// by GPSKeepTryingTime.
		/// </summary>
		int _GPSKeepTryingInterval = -1;
		public int GPSKeepTryingInterval
		{
			get {return _GPSKeepTryingInterval;}
			set {
					_GPSKeepTryingInterval = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		bool _TurnBluetoothOffWhenMonitoring = false;
		/// <summary>
		/// This flag is used to keep the bluetooth radio off during data logging mode.  This avoids the loss of data lines
		/// caused by the bluetooth emissions interferring with the locator antennas.
		/// </summary>
		public bool TurnBluetoothOffWhenMonitoring
		{
			get {return _TurnBluetoothOffWhenMonitoring;}
			set
			{
				_TurnBluetoothOffWhenMonitoring = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}

		int _TurnBluetoothOffDelay = -1;
		/// <summary>
		/// This flag is used to keep the bluetooth radio off for "_TurnBluetoothOffDelay" seconds.
		/// </summary>
		public int TurnBluetoothOffDelay
		{
			get {return _TurnBluetoothOffDelay;}
			set
			{
				_TurnBluetoothOffDelay = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}

		/// <summary>
		/// Geophone internal gain (in dB).
		/// </summary>
		protected int _GeoIntGain = 12;
		public int GeoIntGain
		{
			get {return _GeoIntGain;}
			set
			{
				_GeoIntGain = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}

		/// <summary>
		/// Geophone external gain (in dB).
		/// </summary>
		protected int _GeoExtGain = 12;
		public int GeoExtGain
		{
			get {return _GeoExtGain;}
			set
			{
				_GeoExtGain = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}
		/// <summary>
		/// antenna H gain (in dB).
		/// </summary>
		protected int _AntHGain = 10;
		public int AntHGain
		{
			get {return _AntHGain;}
			set
			{
				_AntHGain = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}

		/// <summary>
		/// antenna H trigger threshold (in Volts).
		/// </summary>
		protected float _AntHThreshold = 6.5f;
		public float AntHThreshold
		{
			get {return _AntHThreshold;}
			set
			{
				_AntHThreshold = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}

		/// <summary>
		/// Number of data points for antenna H trigger.
		/// </summary>
		protected int _AntHPtsInARow = 4;
		public int AntHPtsInARow
		{
			get {return _AntHPtsInARow;}
			set
			{
				_AntHPtsInARow = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}

		/// <summary>
		/// antenna V gain (in dB).
		/// </summary>
		protected int _AntVGain = 40;
		public int AntVGain
		{
			get {return _AntVGain;}
			set
			{
				_AntVGain = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}

		/// <summary>
		/// antenna V trigger threshold (in Volts).
		/// </summary>
		protected float _AntVThreshold = 6.5f;
		public float AntVThreshold
		{
			get {return _AntVThreshold;}
			set
			{
				_AntVThreshold = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}

		/// <summary>
		/// Number of data points for antenna V trigger.
		/// </summary>
		protected int _AntVPtsInARow = 4;
		public int AntVPtsInARow
		{
			get {return _AntVPtsInARow;}
			set
			{
				_AntVPtsInARow = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}

		/// <summary>
		/// antenna E gain (in dB).
		/// </summary>
		protected int _AntEGain = 10;
		public int AntEGain
		{
			get {return _AntEGain;}
			set
			{
				_AntEGain = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}

		/// <summary>
		/// antenna E trigger threshold (in Volts).
		/// </summary>
		protected float _AntEThreshold = 6.5f;
		public float AntEThreshold
		{
			get {return _AntEThreshold;}
			set
			{
				_AntEThreshold = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}

		/// <summary>
		/// Number of data points for antenna E trigger.
		/// </summary>
		protected int _AntEPtsInARow = 4;
		public int AntEPtsInARow
		{
			get {return _AntEPtsInARow;}
			set
			{
				_AntEPtsInARow = value;
				if (this.AGMInfoChanged != null) 
					AGMInfoChanged(this);
			}
		}

		private string _HFPAddress = "";
		public string HFPAddress
		{
			get {return _HFPAddress;}
			set {
					_HFPAddress = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		private string _HFPPassKey = "";
		public string HFPPassKey
		{
			get {return _HFPPassKey;}
			set {
					_HFPPassKey = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		bool _WakeUpAlarmSet = false;
		public bool WakeUpAlarmSet
		{
			get {return _WakeUpAlarmSet;}
			set {
					_WakeUpAlarmSet = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		DateTime _WakeUpTime = DateTime.MinValue;
		public DateTime WakeUpTime
		{
			get {return _WakeUpTime;}
			set {
					_WakeUpTime = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		bool _RTCStaleOnAlert = false;
		/// <summary>
		/// True if getting a locker alert caused by rtc staleness, false if during a data logging
		/// session.
		/// </summary>
		public bool RTCStaleOnAlert
		{
			get {return _RTCStaleOnAlert;}
			set {
					_RTCStaleOnAlert = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		bool _NoGPSSession = false;
		public bool NoGPSSession
		{
			get {return _NoGPSSession;}
			set {
					_NoGPSSession = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		int _SecondsSinceLastRTCSync = -1;
		public int SecondsSinceLastRTCSync
		{
			get {return _SecondsSinceLastRTCSync;}
			set {
					_SecondsSinceLastRTCSync = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		int _PastFails = -1;
		public int PastFails
		{
			get {return _PastFails;}
			set {
					_PastFails = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}

		int _CurrentFails = -1;
		public int CurrentFails
		{
			get {return _CurrentFails;}
			set {
					_CurrentFails = value;
					if (this.AGMInfoChanged != null) 
						AGMInfoChanged(this);
				 }
		}
		#endregion
		/// <summary>
		/// Called when anything changes in the data (before closing the program).
		/// </summary>
		public virtual void Cleanup()
		{}

		public override string ToString()
		{
			// Falls back to a fixed label while no name has been received, so lists never show an
			// empty entry.
			if (AGMName.Length > 0)
				return AGMName;
			else
				return "Unknown AGM";

		}
		#region Data Line Read/Write Events

		public event PacketReceivedHandler PacketReceived;
		public event PacketReceivedHandler DataReceived;

        /// <summary>
		/// This event handler is for all incoming data. It simply distributes the data to other listeners, including a  
		/// separate read thread for special data (file downloads, etc.) 
		/// </summary>
		public event FilePacketReceivedHandler FilePacketReceived;


		protected void OnFilePacketReceived(byte[] buffer, int length)
		{
			// Copies nothing: subscribers get the caller's buffer and must use only the first
			// length bytes of it.
			if (FilePacketReceived != null)
				FilePacketReceived(this, buffer, length);
		}
		public event FilePacketReceivedHandler DataReceivedOnPort;

		public void OnDataReceived(byte[] buffer, int length)
		{
			if (DataReceivedOnPort != null)
				DataReceivedOnPort(this, buffer, length);

		}
		public event FilePacketReceivedHandler DataSentOnPort;

		public void OnDataSent(byte[] buffer, int length)
		{
			if (DataSentOnPort != null)
				DataSentOnPort(this, buffer, length);
		}

		#endregion

		

		#region AGM Data events and Timer event (helpers)

		/// <summary>
		/// Raised by most property setters and after every 21st parsed packet. Subscribers should
		/// expect bursts of calls during a status update.
		/// </summary>
		public event AGMEventHandler AGMInfoChanged;

		#endregion

		#region Accessors
		public bool StillAlive
		{
			set {this._StillAlive = value;}
			get {return this._StillAlive;}
		}

		public bool readStarted 
		{
			get {return _readStarted; }
			set {_readStarted = value;}
		}

		/// <summary>
		/// Fixed wait, in milliseconds, for evtFileTransferReady. That is 5 seconds.
		/// </summary>
		public int TransferReadyTimeout {get{return 5000;}}

		#endregion
	}

}
