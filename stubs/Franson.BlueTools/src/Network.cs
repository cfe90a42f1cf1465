// Stand-in for the outside Bluetooth library's Network (one radio): device discovery finds the units the
// BlueToolsDevices setting names.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;

namespace Franson.BlueTools
{
    public enum RadioStatus
    {
        On,
        OnNotDiscoverable
    }

    /// <summary>
    /// A radio that is always on. DiscoverDevicesAsync raises the discovery events on a worker
    /// thread; the devices found are those of the setting BlueToolsDevices ("NAME:PORT,NAME:PORT",
    /// each reached on 127.0.0.1:PORT), read from the environment variable of that name or else
    /// from the program's appSettings, at each discovery.
    /// </summary>
    public class Network
    {
        #region Fields

        public const string SETTING_DEVICES = "BlueToolsDevices";

        /// <summary>
        /// How long an inquiry takes before the first device is reported.
        /// </summary>
        private const int INQUIRY_MS = 200;

        /// <summary>
        /// Devices found so far, by "NAME:PORT", so a device found again is the same object.
        /// </summary>
        private readonly Dictionary<string, RemoteDevice> _devices = new Dictionary<string, RemoteDevice>();
        private Thread _discovery;
        private volatile bool _cancel;

        #endregion

        #region Events

        public event BlueToolsEventHandler DeviceDiscoveryStarted;
        public event BlueToolsEventHandler DeviceDiscovered;
        public event BlueToolsEventHandler DeviceDiscoveryCompleted;
        public event BlueToolsEventHandler DeviceLost;

        #endregion

        #region Construction

        internal Network()
        {
        }

        #endregion

        #region Public

        public RadioStatus RadioStatus
        {
            get { return RadioStatus.On; }
        }

        /// <summary>
        /// Starts a discovery unless one is running.
        /// </summary>
        public void DiscoverDevicesAsync()
        {
            lock (_devices)
            {
                if (_discovery != null)
                    return;
                _cancel = false;
                _discovery = new Thread(_Discover);
                _discovery.Name = "BlueTools - Discovery";
                _discovery.IsBackground = true;
                _discovery.Start();
            }
        }

        /// <summary>
        /// Stops a running discovery; it still reports completion.
        /// </summary>
        public void CancelDeviceDiscovery()
        {
            _cancel = true;
        }

        #endregion

        #region Discovery

        /// <summary>
        /// Reports each device of the setting, then as lost every device found before that the
        /// setting no longer names, then completion.
        /// </summary>
        private void _Discover()
        {
            try
            {
                _Raise(DeviceDiscoveryStarted, new BlueToolsEventArgs());
                Thread.Sleep(INQUIRY_MS);

                List<string> found = new List<string>();
                foreach (KeyValuePair<string, int> unit in _ReadSetting())
                {
                    if (_cancel)
                        break;
                    string key = unit.Key + ":" + unit.Value;
                    RemoteDevice device;
                    lock (_devices)
                    {
                        if (!_devices.TryGetValue(key, out device))
                            _devices[key] = device = new RemoteDevice(unit.Key, unit.Value);
                    }
                    found.Add(key);
                    _Raise(DeviceDiscovered, new DiscoveryEventArgs(device));
                }

                if (!_cancel)
                {
                    List<RemoteDevice> lost = new List<RemoteDevice>();
                    lock (_devices)
                    {
                        foreach (string key in new List<string>(_devices.Keys))
                        {
                            if (!found.Contains(key))
                            {
                                lost.Add(_devices[key]);
                                _devices.Remove(key);
                            }
                        }
                    }
                    foreach (RemoteDevice device in lost)
                        _Raise(DeviceLost, new DiscoveryEventArgs(device));
                }
            }
            finally
            {
                lock (_devices)
                {
                    _discovery = null;
                }
                _Raise(DeviceDiscoveryCompleted, new BlueToolsEventArgs());
            }
        }

        private void _Raise(BlueToolsEventHandler handler, BlueToolsEventArgs args)
        {
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// The (name, port) pairs of the setting; entries that are not NAME:PORT are skipped.
        /// </summary>
        private static List<KeyValuePair<string, int>> _ReadSetting()
        {
            string setting = Environment.GetEnvironmentVariable(SETTING_DEVICES);
            if (String.IsNullOrEmpty(setting))
                setting = ConfigurationManager.AppSettings[SETTING_DEVICES];

            List<KeyValuePair<string, int>> units = new List<KeyValuePair<string, int>>();
            if (setting == null)
                return units;
            foreach (string entry in setting.Split(','))
            {
                string item = entry.Trim();
                int colon = item.LastIndexOf(':');
                int port;
                if (colon > 0 && int.TryParse(item.Substring(colon + 1), out port))
                    units.Add(new KeyValuePair<string, int>(item.Substring(0, colon), port));
            }
            return units;
        }

        #endregion
    }
}
