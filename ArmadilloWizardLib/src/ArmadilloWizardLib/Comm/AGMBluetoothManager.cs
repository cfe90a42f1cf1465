/*
 * Finds AGM units over Bluetooth, keeps a map from each discovered device to its BluetoothAGMInfo,
 * and sends commands to units through the device's serial service. Discovery runs asynchronously
 * on the first Bluetooth network. Its discovered, lost and completed events update the map and the
 * base manager's cache, then raise the matching AGM events. Each add or remove passes the whole
 * map to the memory store under one area and key. RefreshFromMemoryStore rebuilds the map from the
 * store so known units show up without a new scan. SendCommand opens the port before writing,
 * which bonds the device and starts the info object's read thread, and it can then wait on the
 * info's response event.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using Franson.BlueTools;
using WelreRex.Logging;
using System.Threading;
using WelreRex;
using GarlaRo.Dialogs;
using System.Windows.Forms;
using GarlaRo;
using System.IO;

#endregion

namespace ArmadilloWizardLib.Comm
{
    public class AGMBluetoothManager : AGMManager
    {
        #region Class Variables

        /// <summary>
        /// Milliseconds that SendCommand waits on the AGM's response event when waitForResponse is
        /// set. The field is static, so a change applies to every instance.
        /// </summary>
        protected static int TIMEOUT_RX_DATA = 1000;
        private Manager btManager;
        public Network btNetwork;

        /// <summary>
        /// Keys are library Device objects, and each value is that device's info. On every change,
        /// this same dictionary instance is passed to the memory store.
        /// </summary>
        public Dictionary<Device, BluetoothAGMInfo> agmDeviceInfo = new Dictionary<Device, BluetoothAGMInfo>();
        /// <summary>
        /// Only OpenPort takes this lock, and only around its single lookup. The other reads and
        /// writes of agmDeviceInfo run without it.
        /// </summary>
        private object lockAGMInfo = new object();

        private ASCIIEncoding encoding = new ASCIIEncoding();
        /// <summary>
        /// Raised by device_Error for errors on any device that CreateAGMInCache has registered.
        /// </summary>
        public event BluetoothDeviceHandler DeviceError;

        /// <summary>
        /// Area and key under which AddAGMToCache and RemoveAGMFromCache save the device map, and
        /// from which RefreshFromMemoryStore reads it back.
        /// </summary>
        private static string STORE_AREA = "Bluetooth Manager";
        private static string KEY_BLUETOOTH_DEVICES = "Bluetooth Devices";

        #endregion

        #region Construction/Initialization

        public AGMBluetoothManager()
        {
            // If initialization fails, btNetwork stays null, so StartBluetoothConnection later
            // returns false instead of throwing.
            _InitializeBluetooth();

            // These transport settings are set after the Bluetooth setup, so they take effect
            // whether or not that setup succeeded.
            _MaxConnections = 5;
            _StartsWithRefresh = true;
            _AllowPortSelection = false;
            _Message_NoAGMsFound = "No AGMs were detected within the range of this wireless device.";
        }

        private void _InitializeBluetooth()
        {
            try
            {
                // The handlers registered below are the only path by which scan results reach
                // agmDeviceInfo. Any failure here is logged and shown in a dialog but not
                // rethrown, so construction always completes.
                btManager = Manager.GetManager();
                License license = new License();
                license.LicenseKey = "YOUR_BLUETOOLS_LICENSE_KEY";
                btNetwork = btManager.Networks[0];
                btNetwork.DeviceDiscoveryStarted += new BlueToolsEventHandler(network_DeviceDiscoveryStarted);
                btNetwork.DeviceDiscovered += new BlueToolsEventHandler(network_DeviceDiscovered);
                btNetwork.DeviceDiscoveryCompleted += new BlueToolsEventHandler(network_DeviceDiscoveryCompleted);
                btNetwork.DeviceLost += new BlueToolsEventHandler(network_DeviceLost);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.Log("Initialize Bluetooth: " + ex.Message, ApplicationLogger.Severity.ERROR);
                MessageForm mf = new MessageForm();
                mf.Show(null, "Error Initializing Bluetooth", ex.Message, MessageForm.MessageFormType.OK);
                mf.Dispose();
            }
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Creates an info only for a device not yet in the map, so the device's Error handler is
        /// attached once per device and a rediscovered device keeps its existing info and state.
        /// The cast throws for a Device that is not a RemoteDevice.
        /// </summary>
        public void CreateAGMInCache(Device btDevice)
        {
            if (btDevice == null)
                return;

            if (!agmDeviceInfo.ContainsKey(btDevice))
            {
                RemoteDevice device = (RemoteDevice)btDevice;
                device.Error += new BlueToolsEventHandler(device_Error);
                BluetoothAGMInfo info = new BluetoothAGMInfo(device);
                agmDeviceInfo.Add(btDevice, info);
            }
        }

        /// <summary>
        /// Restores the map saved by AddAGMToCache. If nothing is stored, or the stored object is
        /// not the expected dictionary, the method does nothing and leaves detectedAGMsOnce
        /// unchanged.
        /// </summary>
        public override void RefreshFromMemoryStore()
        {
            if (_myStore == null)
                return;

            // The stored map is copied into a new dictionary before the loop because
            // AddAGMToCache changes and re-stores the agmDeviceInfo field.
            Dictionary<Device, BluetoothAGMInfo> storedDeviceInfo = null;
            if (_myStore.HasData(STORE_AREA, KEY_BLUETOOTH_DEVICES))
            {
                try
                {
                    // A failed cast or read is swallowed here, so it is treated the same as an
                    // empty store.
                    storedDeviceInfo = new Dictionary<Device, BluetoothAGMInfo>(
                        (Dictionary<Device, BluetoothAGMInfo>)_myStore.GetData(STORE_AREA, KEY_BLUETOOTH_DEVICES));
                }
                catch (Exception)
                {
                }
            }

            if (storedDeviceInfo != null)
            {
                foreach (KeyValuePair<Device, BluetoothAGMInfo> info in storedDeviceInfo)
                {
                    // Restored units are put in NMEA_COMMANDS mode so that their incoming data is
                    // parsed by _ProcessData.
                    info.Value.dataMode = DATA_MODE.NMEA_COMMANDS;
                    // Trace for an empty map: CreateAGMInCache adds a fresh info named after the
                    // device. AddAGMToCache then finds that entry by AGMName and replaces it with
                    // the stored info, so the stored object is the one kept.
                    CreateAGMInCache(info.Key);
                    AddAGMToCache(info.Value);
                }

                // With this flag set, the next plain StartBluetoothConnection call skips scanning
                // and reports discovery as completed at once.
                detectedAGMsOnce = true;
            }
        }

        /// <summary>
        /// Adds to the base cache first, then finds the device by AGMName. An info whose name
        /// matches no map entry goes only into the base cache, and the store is not rewritten.
        /// </summary>
        public override void AddAGMToCache(AGMInfo agm)
        {
            base.AddAGMToCache(agm);
            Device agmDevice = GetDeviceInfo((BluetoothAGMInfo)agm);
            if (agmDevice != null)
            {
                agmDeviceInfo[agmDevice] = (BluetoothAGMInfo)agm;

                if (_myStore != null)
                {
                    _myStore.AddData(STORE_AREA, KEY_BLUETOOTH_DEVICES, agmDeviceInfo);
                }
            }
        }

        /// <summary>
        /// Removes the entry from the base cache and, when the name matches, from the map. The
        /// store is rewritten even when no device matched.
        /// </summary>
        public override void RemoveAGMFromCache(AGMInfo agm)
        {
            base.RemoveAGMFromCache(agm);
            Device agmDevice = GetDeviceInfo((BluetoothAGMInfo)agm);
            if (agmDevice != null)
            {
                agmDeviceInfo.Remove(agmDevice);
            }

            if (_myStore != null)
            {
                _myStore.AddData(STORE_AREA, KEY_BLUETOOTH_DEVICES, agmDeviceInfo);
            }
        }
        #endregion

        #region Bluetooth operations

        /// <summary>
        /// Setting force clears the flag, so a new scan runs even after an earlier scan or a
        /// restore from the store.
        /// </summary>
        public bool StartBluetoothConnection(bool force)
        {
            if (force)
                detectedAGMsOnce = false;
            return StartBluetoothConnection();
        }

        /// <summary>
        /// Returns true only when a new asynchronous scan has started; its completion is reported
        /// later by network_DeviceDiscoveryCompleted. If a scan already ran, completion is raised
        /// synchronously and the method returns false. A radio that is not on throws, which Refresh
        /// catches and shows.
        /// </summary>
        public bool StartBluetoothConnection()
        {
            if (btNetwork == null)
                return false;

            if (btNetwork.RadioStatus != RadioStatus.On &&
                btNetwork.RadioStatus != RadioStatus.OnNotDiscoverable)
                throw new BlueToolsException(
                    ErrorCode.NoException, "No valid Bluetooth networks are detected.");

            if (!detectedAGMsOnce)
            {
                btNetwork.DiscoverDevicesAsync();
                OnAGMDiscoveryStarted(this);
                detectedAGMsOnce = true;
                return true;
            }
            else
            {
                OnAGMDiscoveryCompleted(this);
            }
            return false;
        }

        public void StopBluetoothConnection()
        {
            if (btNetwork == null)
                return;
            // Cancels a running scan. detectedAGMsOnce stays set, so a later unforced start does
            // not scan again.
            btNetwork.CancelDeviceDiscovery();
        }

        public BluetoothAGMInfo GetAGMInfo(Device btDevice)
        {
            if (agmDeviceInfo.ContainsKey(btDevice))
                return agmDeviceInfo[btDevice];
            return null;
        }

        /// <summary>
        /// Linear search by AGMName, where the first match in enumeration order wins, so two
        /// devices with the same name resolve to one of them. Returns null when no name matches.
        /// </summary>
        public Device GetDeviceInfo(BluetoothAGMInfo info)
        {
            foreach (KeyValuePair<Device, BluetoothAGMInfo> kvp in agmDeviceInfo)
            {
                if (kvp.Value.AGMName == info.AGMName)
                    return kvp.Key;
            }
            return null;
        }
        #endregion

        #region Handlers

        private void network_DeviceDiscoveryStarted(object sender, BlueToolsEventArgs eventArgs)
        {
        }

        private void network_DeviceDiscovered(object sender, BlueToolsEventArgs eventArgs)
        {
            // The cast assumes the library always passes DiscoveryEventArgs for this event.
            RemoteDevice device = (RemoteDevice)((DiscoveryEventArgs)eventArgs).Discovery;
            // Runs for new and already known devices alike. A known device keeps its info, is
            // re-added to the cache, and the store is rewritten.
            CreateAGMInCache(device);
            AGMInfo info = agmDeviceInfo[device];

            // Cached before the event, as the other managers do, so the unit's replies reach the
            // dist_ handlers.
            AddAGMToCache(info);
            OnAGMDetected(this, info);
        }

        /// <summary>
        /// Removes the device only from this map; the base cache and the store are left as they
        /// are. OnAGMLost receives null when the device was never in the map.
        /// </summary>
        private void network_DeviceLost(object sender, BlueToolsEventArgs eventArgs)
        {
            RemoteDevice device = (RemoteDevice)((DiscoveryEventArgs)eventArgs).Discovery;

            AGMInfo info = null;
            if (agmDeviceInfo.ContainsKey(device))
            {
                info = agmDeviceInfo[device];
                agmDeviceInfo.Remove(device);
            }

            OnAGMLost(this, info);
        }

        /// <summary>
        /// If the event args are not DiscoveryEventArgs, the cast throws and subscribers receive a
        /// null device with the original args.
        /// </summary>
        private void device_Error(object sender, BlueToolsEventArgs eventArgs)
        {
            try
            {
                RemoteDevice device = (RemoteDevice)((DiscoveryEventArgs)eventArgs).Discovery;
                if (DeviceError != null) DeviceError(sender, device, eventArgs);
            }
            catch
            {
                if (DeviceError != null) DeviceError(sender, null, eventArgs);
            }
        }

        private void network_DeviceDiscoveryCompleted(object sender, BlueToolsEventArgs eventArgs)
        {
            OnAGMDiscoveryCompleted(this);
        }
        #endregion

        #region Service Convenience Methods

        /// <summary>
        /// Uses the device's known services when it has any and returns the first one without
        /// checking its type. When the list is empty, it makes up to 3 passes. Each pass waits on a
        /// discovery already pending elsewhere or runs its own RFCOMM discovery, then sleeps 500 ms
        /// if the list is still empty. After a discovery, only a SerialPort service is accepted.
        /// All failures are logged and give null.
        /// </summary>
        public static RemoteService GetSerialService(RemoteDevice device)
        {
            int serviceTries = 0;
            try
            {
                Service[] services = device.Services;
                bool runDiscovery = false;
                // Sometimes the device reports 0 services at first, so retry discovery a few times
                while (services.Length == 0 && serviceTries < 3)
                {
                    runDiscovery = true;
                    if (services.Length == 0)
                    {
                        if (device.DiscoveryPending)// another thread alread called DiscoverServices
                        {
                            // Polls every 100 ms. The counter reaches 1000 on the tenth check and
                            // breaks, so the wait is at most 9 sleeps, or 900 ms. The services
                            // list is not re-read after waiting, so the next pass runs its own
                            // discovery.
                            long iTimeRunning = 0;
                            while (device.DiscoveryPending == true)
                            {
                                iTimeRunning += 100;
                                if (iTimeRunning >= 1000)
                                    break;
                                Thread.Sleep(100);
                            }
                        }
                        else
                        {
                            try
                            {
                                services = device.DiscoverServices(ServiceType.RFCOMM);
                            }
                            catch (BlueToolsException ex)
                            {
                                // Only an SDP discovery failure is retried. Any other library
                                // error goes to the outer catch, where it is logged and null is
                                // returned.
                                if (ex.ErrorCode != ErrorCode.ErrorCodeSdpDiscoveryFailed)
                                {
                                    throw ex;
                                }
                            }
                        }

                        if (services.Length == 0)
                        {
                            Thread.Sleep(500);
                        }
                    }
                    serviceTries++;
                }

                if (services.Length == 0)
                {
                    ApplicationLogger.Instance.Log(device.Name + ":  No Bluetooth serial communication service is detected.", ApplicationLogger.Severity.ERROR);
                    return null;
                }

                if (runDiscovery)
                {
                    // search for the serial service
                    foreach (Service service in services)
                    {
                        if (service.ServiceType.Equals(ServiceType.SerialPort))
                            return (RemoteService)service;
                    }

                    ApplicationLogger.Instance.Log(device.Name + ":  No serial communication service is detected.", ApplicationLogger.Severity.ERROR);
                    return null;
                }

                // Reached only when the device already had services, which are returned without
                // the type check.
                return (RemoteService)services[0];

            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.Log(device.Name + ": Failed to get serial service: " + ex.Message, ApplicationLogger.Severity.ERROR);
            }

            return null;
        }

        /// <summary>
        /// Follows the same retry pattern as GetSerialService. Discovery is still requested for
        /// RFCOMM services, and among those the AudioSource one is picked. A device with services
        /// already known gets its first service back unchecked.
        /// </summary>
        public static RemoteService GetAudioService(RemoteDevice device)
        {
            int serviceTries = 0;
            try
            {
                Service[] services = device.Services;
                bool runDiscovery = false;
                // Sometimes the device reports 0 services at first, so retry discovery a few times
                while (services.Length == 0 && serviceTries < 3)
                {
                    runDiscovery = true;
                    if (services.Length == 0)
                    {
                        if (device.DiscoveryPending)// another thread alread called DiscoverServices
                        {
                            long iTimeRunning = 0;
                            while (device.DiscoveryPending == true)
                            {
                                iTimeRunning += 100;
                                if (iTimeRunning >= 1000)
                                    break;
                                Thread.Sleep(100);
                            }
                        }
                        else
                        {
                            try
                            {
                                services = device.DiscoverServices(ServiceType.RFCOMM);
                            }
                            catch (BlueToolsException ex)
                            {
                                if (ex.ErrorCode != ErrorCode.ErrorCodeSdpDiscoveryFailed)
                                {
                                    throw ex;
                                }
                            }
                        }

                        if (services.Length == 0)
                        {
                            Thread.Sleep(500);
                        }
                    }
                    serviceTries++;
                }

                if (services.Length == 0)
                {
                    ApplicationLogger.Instance.Log(device.Name + ":  No Bluetooth audio communication service is detected.", ApplicationLogger.Severity.ERROR);
                    return null;
                }

                if (runDiscovery)
                {
                    // search for the audio service
                    foreach (Service service in services)
                    {
                        if (service.ServiceType.Equals(ServiceType.AudioSource))
                        {
                            ApplicationLogger.Instance.Log(device.Name + ": Detected Audio source", ApplicationLogger.Severity.INFO);
                            return (RemoteService)service;
                        }
                    }

                    ApplicationLogger.Instance.Log(device.Name + ":  No audio service is detected.", ApplicationLogger.Severity.ERROR);
                    return null;
                }

                return (RemoteService)services[0];

            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.Log(device.Name + ": Failed to get audio service: " + ex.Message, ApplicationLogger.Severity.ERROR);
            }

            return null;
        }
        #endregion

        #region Comm

        public override bool StartAGMDiscovery()
        {
            return StartBluetoothConnection();
        }

        public override bool StopAGMDiscovery()
        {
            StopBluetoothConnection();
            return true;
        }

        /// <summary>
        /// Finds the map entry whose info is this very object, compared by reference, and tries to
        /// bond before starting the read thread. An AGM not found in the map is handed to the base
        /// manager.
        /// </summary>
        public override bool OpenPort(AGMInfo agm)
        {
            foreach (RemoteDevice device in agmDeviceInfo.Keys)
            {
                AGMInfo info = null;

                lock (lockAGMInfo)
                {
                    info = agmDeviceInfo[device];
                }

                if (info == agm)
                {
                    BluetoothAGMInfo agmbtinfo = (BluetoothAGMInfo)agm;
                    if (agmbtinfo.PortOpen)
                        return true;

                    // Attempt to bond
                    int i = 0;
                    // Makes up to 2 attempts. Each waits up to 1.3 s for a pending bond, checking
                    // _Cancel every 100 ms, and bonds with a fixed PIN if the device is not
                    // bonded. For example, if the first attempt bonds, the loop breaks with i = 0
                    // and the port opens.
                    for (; i < 2; i++)
                    {
                        try
                        {
                            int delay = 0;
                            while (device.IsBondPending && delay < 1300)
                            {
                                if (_Cancel)
                                    return false;
                                delay += 100;
                                Thread.Sleep(100);
                            }

                            if (_Cancel)
                                return false;

                            if (device.Bonded == false)
                            {
                                device.Bond("0000");
                            }

                            if (device.Bonded)
                            {
                                break;
                            }
                        }
                        catch (BlueToolsException ex)
                        {
                            // Bond exceptions are logged with the attempt number (i + 1) and the
                            // next attempt follows.
                            ApplicationLogger.Instance.Log("Failed to bond to AGM [" + agm.AGMName + "]. Attempt #" + (i + 1) + ". " + ex.Message);
                        }
                    }
                    // i reaches 2 only when neither attempt ended with the device bonded; the port
                    // is then left closed.
                    if (i >= 2)
                    {
                        ApplicationLogger.Instance.Log("Failed to bond to AGM [" + agm.AGMName + "]. Attempting to connect without bonding. ", ApplicationLogger.Severity.WARNING);
                        return false;
                    }

                    // Starts the info's read thread and returns once its 500 ms start wait has
                    // passed.
                    agmbtinfo.OpenPort();
                    return true;
                }
            }
            return base.OpenPort(agm);
        }

        /// <summary>
        /// For the matching device, unbonds it and closes the info's port. An exception for one
        /// device is logged and the loop goes on to the rest before falling back to the base
        /// manager.
        /// </summary>
        public override bool ClosePort(AGMInfo agm)
        {
            foreach (RemoteDevice device in agmDeviceInfo.Keys)
            {
                try
                {
                    if (agmDeviceInfo[device] == agm)
                    {
                        if (device.Bonded)
                        {
                            device.Unbond();
                        }
                        ((BluetoothAGMInfo)agm).ClosePort();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLogger.Instance.Log("Failed to close bluetooth port for " + agm.AGMName + ": " + ex.Message, ApplicationLogger.Severity.WARNING);
                }
            }
            return base.ClosePort(agm);
        }

        /// <summary>
        /// Runs the base refresh first and then a forced scan. Library errors, such as the radio
        /// being off, are shown in a dialog and give false.
        /// </summary>
        public override bool Refresh()
        {
            try
            {

                base.Refresh();

                StartBluetoothConnection(true);
            }
            catch (BlueToolsException ex)
            {
                ApplicationLogger.Instance.Log("Bluetooth refresh: " + ex.Message, ApplicationLogger.Severity.ERROR);
                MessageForm mf = new MessageForm();
                mf.Show(null, "Bluetooth Error", ex.Message, MessageForm.MessageFormType.OK);
                mf.Dispose();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the raw command to the device's serial stream. It returns whether the write
        /// happened or, when waitForResponse is set, whether a reply signalled the AGM's event
        /// within TIMEOUT_RX_DATA ms.
        /// </summary>
        public override bool SendCommand(AGMInfo agm, byte[] cmd, bool waitForResponse)
        {
            if (agm == null)
                return false;

            OpenPort(agm);

            string msg = agm.AGMName + ": Sending Command: " + encoding.GetString(cmd);
            // Line breaks in the command are turned into spaces so that each log entry stays on
            // one line.
            msg = msg.Replace('\n', ' ').Replace('\r', ' ');
            ApplicationLogger.Instance.Log(msg);
            
            BluetoothAGMInfo agmbtinfo = (BluetoothAGMInfo)agm;
            RemoteDevice device = (RemoteDevice)GetDeviceInfo(agmbtinfo);
            if (device == null)
            {
                // This throw is outside the try below, so it reaches the caller.
                throw new BlueToolsException(ErrorCode.NoException, String.Format("{0}: Invalid AGM", agmbtinfo.AGMName));
            }
            // If no serial service is found, this is null, and the Stream access below throws
            // inside the try, giving false.
            RemoteService service = GetSerialService(device);

            bool res = false;
            try
            {
                if (service.Stream != null)
                {
                    OnNMEACommandSent(agm, encoding.GetString(cmd));
                    // Reset before sending so a reply left over from an earlier command cannot
                    // satisfy this wait.
                    agm.evtResponseReceived.Reset();
                    service.Stream.Write(cmd, 0, cmd.Length);
                    res = true;
                    if (waitForResponse)
                        res = agm.evtResponseReceived.WaitOne(TIMEOUT_RX_DATA);
                }
            }
            catch (Exception ex)
            {
                // The command is logged as hex pairs, for example the bytes 0x24 0x50 become
                // "24-50".
                string cmdString = BitConverter.ToString(cmd);
                ApplicationLogger.Instance.Log(agm.AGMName + ": Failed to send command " + cmdString + ": " + ex.Message + " -- " + ex.StackTrace, ApplicationLogger.Severity.ERROR);
                res = false;
            }

            return res;
        }
        #endregion
    }
}
