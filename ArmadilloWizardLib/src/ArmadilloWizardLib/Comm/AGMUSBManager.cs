/*
 * Finds and talks to AGM devices on serial COM ports attached over USB. A scan tries each port
 * name: it opens the port, asks for config mode, keeps the port only if the device answers in that
 * mode, and then requests its name. Each device record is mapped to its SerialPort in agmPorts,
 * which the refresh thread changes and the serial event thread reads, so changes to it are locked.
 * Bytes arriving on a port are looked up to their record and handed to it, while commands are
 * written straight to the port and may wait for the record's response event. Refresh closes every
 * mapped port, drops all devices and rescans on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;


using GarlaRo;


using WelreRex.Logging;
using ArmadilloWizardLib.Dialogs;

namespace ArmadilloWizardLib.Comm
{
    public class AGMUSBManager : AGMManager
    {
        /// <summary>
        /// Milliseconds _SendCommand waits for a reply when waitForResponse is set; a reply
        /// arriving after 250 ms makes the send report false.
        /// </summary>
        protected static int TIMEOUT_RX_DATA = 250;

        protected bool _validPort = false;

        /// <summary>
        /// Used only to turn outgoing command bytes into text for the log and the command-sent
        /// event; bytes above 0x7F come out as '?'.
        /// </summary>
        private ASCIIEncoding encoding = new ASCIIEncoding();
        protected AutoResetEvent _eventTestedPort = new AutoResetEvent(false);

        /// <summary>
        /// Device record to its SerialPort, keyed by the record, so adding the same record again
        /// replaces its port rather than adding a second entry.
        /// </summary>
        protected Dictionary<USBAGMInfo, SerialPort> agmPorts = new Dictionary<USBAGMInfo, SerialPort>();

		/// <summary>
		/// Set true while _AutoDetectAGM is scanning; StopAGMDiscovery clears it.
		/// </summary>
		private bool _stateAutoDetecting = false;
        private Thread threadAutoDetect;


        /// <summary>
        /// Sets the base options: the device list is not sorted, manual port selection is allowed,
        /// and the text for when no device answers is given.
        /// </summary>
        public AGMUSBManager() : base()
        {
            base.SortList = false;
            base._AllowPortSelection = true;
            base._Message_NoAGMsFound = "No AGMs were found to be plugged into any USB ports.";
        }

        /// <summary>
        /// Matches by reference, so a SerialPort replaced in the map no longer finds its device.
        /// Returns null when there is no match. Runs on the serial worker thread, so the map is
        /// locked against the refresh thread's changes.
        /// </summary>
        protected USBAGMInfo _GetUSBAGM(SerialPort port)
        {
            lock (agmPorts)
            {
                foreach (KeyValuePair<USBAGMInfo, SerialPort> p in agmPorts)
                {
                    if (p.Value == port) return p.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches by port name rather than by object, so it still finds a record after _TestPort
        /// gave it a new SerialPort on the same name; returns the first match, or null.
        /// </summary>
        protected USBAGMInfo _GetUSBAGM(string port)
        {
            foreach (KeyValuePair<USBAGMInfo, SerialPort> p in agmPorts)
            {
                if (p.Value.PortName == port) return p.Key;
            }
            return null;
        }

        /// <summary>
        /// A null record is ignored. The port is opened before it is mapped, so the handlers are
        /// attached before the device is announced.
        /// </summary>
        public void AddDetectedAGM(USBAGMInfo info)
       {
            if (info == null) return;

            OpenPort(info);
           
            lock (agmPorts) agmPorts[info] = info.serialPort;

            OnAGMDetected(this, info);
        }

        /// <summary>
        /// ClosePort runs first and detaches the handlers, so no more received data reaches the
        /// record; only then does it leave the map and cache and get announced as lost.
        /// </summary>
        public void RemoveDetectedAGM(USBAGMInfo info)
        {
            if (info == null) return;

            ClosePort(info);
            lock (agmPorts) agmPorts.Remove(info);
            RemoveAGMFromCache(info);
            OnAGMLost(this, info);
        }

        public void RemoveAllDetectedAGMs()
        {
            try
            {
                ApplicationLogger.Instance.Log("Cleaning out list of previous AGMs on USB COM Ports...", ApplicationLogger.Severity.DEBUG);
                // Keys are copied first because RemoveDetectedAGM removes from agmPorts, and
                // changing a Dictionary while enumerating it throws.
                List<USBAGMInfo> infoList = new List<USBAGMInfo>();
                foreach (KeyValuePair<USBAGMInfo, SerialPort> p in agmPorts)
                {
                    infoList.Add(p.Key);
                }

                foreach (USBAGMInfo info in infoList)
                {
                    RemoveDetectedAGM(info);
                }
            }
            catch (Exception err)
            {
                // A failure ends the removal at that device; devices not yet reached stay mapped.
                ApplicationLogger.Instance.Log("Failed to remove all detected AGMs. " + err.Message + "\n" + err.StackTrace, ApplicationLogger.Severity.ERROR);
            }

        }

        /// <summary>
        /// An already-open port returns true without attaching handlers again. Otherwise the
        /// settings are applied and the handlers attached before Open, so they are in place from
        /// the moment the port opens. Any exception is logged and gives false.
        /// </summary>
        protected bool _OpenPort(USBAGMInfo agm)
        {
            if (agm.serialPort.IsOpen)
            {
                ApplicationLogger.Instance.Log(agm.serialPort.PortName + " already open. Returning.");
                return true;
            }

            ApplicationLogger.Instance.Log("Opening port: " + agm.serialPort.PortName);
            bool success = false;

            try
            {

                // 115200, no parity, 8 data, and One stop                
                agm.serialPort.BaudRate = 115200;
                agm.serialPort.DataBits = 8;
                agm.serialPort.StopBits = StopBits.One;
                agm.serialPort.Parity = System.IO.Ports.Parity.None;
                // NewLine affects only the SerialPort's line-based read and write calls, not the
                // raw byte writes used for commands.
                agm.serialPort.NewLine = "\r\n";
                agm.serialPort.Handshake = Handshake.None;
                agm.serialPort.DtrEnable = true;
				
                // Each open attaches these handlers once and ClosePort detaches them once, so
                // opens and closes must stay paired or callbacks run twice.
                agm.serialPort.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);

                agm.serialPort.ErrorReceived += new SerialErrorReceivedEventHandler(comPort_ErrorReceived);

                agm.serialPort.Disposed += new EventHandler(port_Disposed);

                // ClosePort marked the unit dead; a reopened unit takes data again.
                agm.StillAlive = true;
                agm.serialPort.Open();
                success = true;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.Log("Failed to open " + agm.serialPort.PortName + ". " + ex.Message + ".", ApplicationLogger.Severity.ERROR);
            }

            return success;
        }

        /// <summary>
        /// The as cast gives null for any AGMInfo that is not a USBAGMInfo.
        /// </summary>
        public override bool OpenPort(AGMInfo agm)
        {
            return _OpenPort(agm as USBAGMInfo);
        }


        /// <summary>
        /// Marks the record dead and detaches the handlers at once on the caller's thread, then
        /// closes the port on a background thread. It therefore returns true before the port is
        /// actually closed and never reports a close failure.
        /// </summary>
        public override bool ClosePort(AGMInfo agm)
        {
            USBAGMInfo usbAGM = agm as USBAGMInfo;

            ApplicationLogger.Instance.Log("Closing port: " + usbAGM.serialPort.PortName);

            usbAGM.StillAlive = false;


            usbAGM.serialPort.DataReceived -= port_DataReceived;
            usbAGM.serialPort.ErrorReceived -= comPort_ErrorReceived;
            usbAGM.serialPort.Disposed -= port_Disposed;



            // The thread name carries the port and device name, which makes it identifiable in a
            // debugger.
            Thread t = new Thread(_ClosePortThread);
            t.Name = "USB - Closing Port " + usbAGM.serialPort.PortName + " For " + agm.AGMName;
			t.IsBackground = true;
            t.Start(usbAGM);

            return true;
        }

        /// <summary>
        /// Also called directly by _Refresh on the refresh thread. An exception from Close is
        /// logged as a warning and goes no further.
        /// </summary>
        protected void _ClosePortThread(object usbAGM)
        {
            USBAGMInfo agm = (USBAGMInfo)usbAGM;
            try
            {
                agm.StillAlive = false;

                if (agm.serialPort.IsOpen)
                {
                    agm.serialPort.Close();
                }
            }

            catch (Exception err)
            {
                ApplicationLogger.Instance.Log("Error closing port: " + agm.serialPort.PortName + ": " + err.Message, ApplicationLogger.Severity.WARNING);
            }
        }
        /// <summary>
        /// Runs on the thread started by Refresh. Order: close every mapped port, remove every
        /// device (each one raising a lost event), then rescan all port names.
        /// </summary>
        protected void _Refresh(object o)
        {
            ApplicationLogger.Instance.Log("Refreshing USB COM Ports...", ApplicationLogger.Severity.DEBUG);
            // Closed here and not on ClosePort's threads, so the scan below can open them again.
            foreach (USBAGMInfo agm in new List<USBAGMInfo>(agmPorts.Keys)) _ClosePortThread(agm);
            RemoveAllDetectedAGMs();
            _AutoDetectAGM();
             
        }
        /// <summary>
        /// Returns true as soon as the thread starts; devices show up later through detection
        /// events.
        /// </summary>
        public override bool Refresh()
        {
            base.Refresh();
            Thread t = new Thread(_Refresh);
			t.IsBackground = true;
            t.Name = "USB: Refreshing AGM List";
            t.Start();
            return true;
        }

        #region SendCommand
        /// <summary>
        /// A null record gives false and nothing is sent. A closed port is reopened and sending
        /// goes on whatever that returns. The result is false when the write throws, including the
        /// 300 ms write timeout, and, with waitForResponse, also when no response event arrives
        /// within 250 ms. Example: the write succeeds but the reply comes at 400 ms, so false is
        /// returned.
        /// </summary>
        protected bool _SendCommand(USBAGMInfo agm, byte[] cmd, bool waitForResponse)
        {
            if (agm == null) return false;
			
            bool success = false;

            // Check if the port is open.  This is a double check, probably does not do any
            // good if the port was closed without this class's knowledge
            if (!agm.serialPort.IsOpen)
            {
                OpenPort(agm);
            }

            string dispCmd = agm.AGMName + ": " + agm.serialPort.PortName + ": Sending Command: " + encoding.GetString(cmd);
            // CR and LF become spaces so each command logs on one line.
            dispCmd = dispCmd.Replace('\n', ' ').Replace('\r', ' ');
            
            ApplicationLogger.Instance.Log(dispCmd);

            // Subscribers get the command text before the write, so they see it even when the
            // write fails.
            OnNMEACommandSent(agm, encoding.GetString(cmd));

            // RTS is raised before writing and set only when it is off.
            if (!agm.serialPort.RtsEnable) agm.serialPort.RtsEnable = true;
            // A write that cannot finish in 300 ms throws TimeoutException, which is caught below
            // as a failed send.
            agm.serialPort.WriteTimeout = 300;
            try
            {
                // Reset before sending so a reply left over from an earlier command cannot
                // satisfy this wait.
                agm.evtResponseReceived.Reset();
                agm.serialPort.Write(cmd, 0, cmd.Length);
                success = true;
            }
            catch (Exception err)
            {
                ApplicationLogger.Instance.Log("Failed to write data on USB Port: " + err.Message, ApplicationLogger.Severity.ERROR);
                success = false;
            }

            if (success && waitForResponse)
            {
                success = agm.evtResponseReceived.WaitOne(TIMEOUT_RX_DATA);
            }

            return success;

        }

        /// <summary>
        /// Same cast rule as OpenPort: a non-USB record becomes null and the send returns false.
        /// </summary>
        public override bool SendCommand(AGMInfo agm, byte[] cmd, bool waitForResponse)
        {
            return _SendCommand(agm as USBAGMInfo, cmd, waitForResponse);
        }
        #endregion

        /// <summary>
        /// Closes the port of each listed device before the base reinitializes; those closes finish
        /// on background threads and may end after base.Initialize returns.
        /// </summary>
        public override void Initialize()
        {
            foreach (AGMInfo agm in AGMList)
            {
                ClosePort(agm);
            }

            base.Initialize();
        }

        /// <summary>
        /// Returns true only when the device answers a config-mode request with Mode equal to
        /// CONFIG_MODE within AGM_TIMEOUT_CMD, and an empty port name gives false. A port that is
        /// already mapped is closed and gets a fresh SerialPort on the same name. An unknown port
        /// gets a new record, which is added to the map and the cache. On success the name is
        /// requested; on failure ClosePort runs, but the record stays in agmPorts.
        /// </summary>
        protected bool _TestPort(string port)
        {
            if (port.Length == 0) return false;
            
            USBAGMInfo agm = null;
			SerialPort serialPort = null;
			

            foreach (KeyValuePair<USBAGMInfo, SerialPort> p in agmPorts)
            {
                if (p.Value.PortName == port)
                {
                    agm = p.Key;
                    serialPort = p.Value;
                    if (p.Value.IsOpen)
                    {
                        p.Value.Close();
                    }
                    // The map and the record are updated together so that the by-reference lookup
                    // in port_DataReceived finds the new port.
                    lock (agmPorts) this.agmPorts[agm] = agm.serialPort = new SerialPort(port);
                    // Clears any mode left from an earlier test so that a stale CONFIG_MODE cannot
                    // pass the check below.
                    agm.Mode = "";
                    break;
                }
            }
            if (agm == null)
            {
                serialPort = new SerialPort(port);
                agm = new USBAGMInfo(serialPort);
                lock (agmPorts) agmPorts[agm] = serialPort;

                this.AddAGMToCache(agm);
				

            }


            if (!OpenPort(agm))
            {
                ApplicationLogger.Instance.Log("Failed to open the port [" + agm.AGMName + "]", ApplicationLogger.Severity.ERROR);
                return false;
            }
			
            bool goodPort = false;
            // The wait runs only if SetConfigMode returned true; a timeout leaves goodPort false.
            if (SetConfigMode(agm) && agm.evtConfigReceived.WaitOne(AGM_TIMEOUT_CMD))
            {
                if (agm.Mode == AGMInfo.CONFIG_MODE)
                    goodPort = true;
                else
                    goodPort = false;
            }
            if (goodPort)
            {
                _GetAGMName(agm);
            }
            else
                ClosePort(agm);

            return goodPort;
        }
		
        /// <summary>
        /// Device Events
        /// </summary>
		
		
		
		#region Device Events
		
		#region Error Received
		
		void comPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
		{
            SerialPort port = (SerialPort)sender;
            USBAGMInfo agm = _GetUSBAGM(port);
            // Only logs: the error neither changes the record nor closes the port.
            ApplicationLogger.Instance.Log("Receive Error on " + port.PortName + ". " + e.EventType.ToString() + ".");
		}
		
		#endregion
		
		#region Port Disposed
		
		void port_Disposed(object sender, EventArgs e)
		{
            SerialPort port = (SerialPort)sender;
            ApplicationLogger.Instance.Log(port.PortName + ": Port disposed");
		}
		
		#endregion
		
		#region Data Received
		/// <summary>
		/// Runs on the SerialPort's event thread. In order it checks for an unknown port, a record
		/// marked dead by ClosePort, and file-transfer mode; in each of these cases it returns
		/// without reading, so the bytes stay in the port's buffer. Otherwise it reads exactly
		/// BytesToRead bytes and hands them on. For example, 12 pending bytes become a 12-byte
		/// array passed to agm.DataReceived.
		/// </summary>
		void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
            SerialPort port = (SerialPort)sender;
            USBAGMInfo agm = _GetUSBAGM(port);

            if (agm == null)
            {
                ApplicationLogger.Instance.Log("Data Received, but no port assigned", ApplicationLogger.Severity.WARNING);
                return;
            }
			
            if (!agm.StillAlive) return;
		
			if ( agm.dataMode == DATA_MODE.FILE_TRANSFER)
            {
                return;
            }

            int numBytes = port.BytesToRead;
			// The event can fire when nothing is left to read; this is logged and ignored.
			if ( numBytes == 0 )
			{
				ApplicationLogger.Instance.Log(agm.AGMName + ": No bytes to read?!");
				return;	
			}
			byte[] buf = new byte[numBytes];
            port.Read(buf, 0, numBytes);


            agm.DataReceived(buf);

		}
		#endregion
		
		#endregion

        #region Auto Detect AGM Functions

        /// <summary>
        /// Runs on the refresh thread. It marks discovery as started, lists the port names and
        /// tests each one; an exception is logged and ends the scan at that port.
        /// </summary>
        protected void _AutoDetectAGM()
        {
            ApplicationLogger.Instance.Log("Auto-Detect AGMs on USB beginning");
            try
            {
                _stateAutoDetecting = true;
                OnAGMDiscoveryStarted(this);
                ApplicationLogger.Instance.Log("Getting Serial Ports...");
                string[] portNames = SerialPort.GetPortNames();


                ApplicationLogger.Instance.Log("Sorting COM Ports...", ApplicationLogger.Severity.DEBUG);
                HM_Util.SortComPorts(ref portNames);

                for (int i = 0; i < portNames.Length; i++)
                {
                    // Skips a name equal to the one just before it, so only repeats that sit next
                    // to each other are dropped.
                    if ((i > 0) && (portNames[i] == portNames[i - 1])) continue;
                    
                    ApplicationLogger.Instance.Log("Testing COM Port: [" + portNames[i] + "]", ApplicationLogger.Severity.DEBUG);
                    if (_TestPort(portNames[i]))
                    {
                        // _TestPort has already mapped a record for this name, so normally that
                        // record is reused and only announced; the null branch builds a new record
                        // and adds it.
                        USBAGMInfo agm = _GetUSBAGM(portNames[i]);
                        

                        if (agm == null)
                        {
                            SerialPort sp = new SerialPort(portNames[i]);
                            agm = new USBAGMInfo(sp);
                            AddDetectedAGM(agm);
                        }
                        else
                        {
                            OnAGMDetected(this, agm);
                        }
                    }
                }
                // StopAGMDiscovery raises discovery completed.
                StopAGMDiscovery();
                threadAutoDetect = null;
            }
            catch (Exception err)
            {
                ApplicationLogger.Instance.Log("Auto-Detect AGMs error: " + err.Message + ": \n" + err.StackTrace, ApplicationLogger.Severity.ERROR);
            }
        }
       

        /// <summary>
        /// Returns true without starting anything; scanning happens through Refresh.
        /// </summary>
        public override bool StartAGMDiscovery()
        {
            return true;

        }

        /// <summary>
        /// Clears the scanning flag and drops any thread reference before deferring to the base.
        /// </summary>
        public override bool StopAGMDiscovery()
        {
            _stateAutoDetecting = false;
            if (threadAutoDetect != null)
                threadAutoDetect.Abort();
            threadAutoDetect = null;

            return base.StopAGMDiscovery();
        }

        /// <summary>
        /// Sends a get-parameter request for AGMNAME and waits for the response event, returning
        /// true only if it arrives within TIMEOUT_RX_DATA. An exception while building or sending
        /// the request is logged and gives false.
        /// </summary>
        protected bool _GetAGMName(AGMInfo agm)
        {
            try
            {
                NMEAToolkit.Commands.GetParam cmdGetParam = new NMEAToolkit.Commands.GetParam(NMEAToolkit.PARAMETERS.AGMNAME);
                return SendCommand(agm, cmdGetParam.Sentence, true);
            }
            catch (Exception)
            {
                ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to request AGM Name");
            }

            return false;

        }

        /// <summary>
        /// The name request is sent even if config mode was refused or its wait timed out; a
        /// failure is only logged.
        /// </summary>
        public void RequestAGMName(AGMInfo agm)
        {

            if (SetConfigMode(agm))
            {
                agm.evtConfigReceived.WaitOne(AGM_TIMEOUT_CMD);
            }

            if (!_GetAGMName(agm))
            {
                ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to request name", ApplicationLogger.Severity.WARNING);
            }
           
        }
        #endregion
        #region Manual Select Functions
        /// <summary>
        /// Cancelling the dialog returns false. A listed record with the chosen port name is
        /// reused, otherwise a new one is made; either way it is opened, mapped, announced and
        /// asked for its name. Returns true even if the port failed to open.
        /// </summary>
        public override bool UserChooseAGM()
        {
            
            using (COMPortSelectionForm form = new COMPortSelectionForm())
            {
                if (form.ShowDialog() != DialogResult.OK) return false;
                string strPort = form.SelectedPort;

                USBAGMInfo info = null;

                foreach (USBAGMInfo agm in AGMList)
                { 
                    if (agm.serialPort != null && agm.serialPort.PortName == strPort)
                    {
                        info = agm;
                        break;
                    }
                }

                if (info == null)
                {
                    info = new USBAGMInfo(new SerialPort(strPort));
                }

                AddDetectedAGM(info);
                RequestAGMName(info);
            }
            return true;
        }


        #endregion

    }
}
