// Stand-in for the outside Bluetooth library's Device and RemoteDevice: a unit found by discovery, whose one
// service is a serial port reached over TCP on 127.0.0.1.
using System;
using System.Net;
using System.Net.Sockets;

namespace Franson.BlueTools
{
    public class Device
    {
        private readonly string _name;

        internal Device(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public override string ToString()
        {
            return _name;
        }
    }

    /// <summary>
    /// A device in range. Its services are known after DiscoverServices; bonding takes any PIN.
    /// </summary>
    public class RemoteDevice : Device
    {
        #region Fields

        private readonly int _port;
        private readonly object _lock = new object();
        private Service[] _services = new Service[0];
        private RemoteService _serialService;
        private bool _discoveryPending;
        private bool _bonded;

        #endregion

        public event BlueToolsEventHandler Error;

        internal RemoteDevice(string name, int port)
            : base(name)
        {
            _port = port;
        }

        #region Properties

        /// <summary>
        /// The 127.0.0.1 port the device's serial service is reached on.
        /// </summary>
        internal int Port
        {
            get { return _port; }
        }

        /// <summary>
        /// The services found by the last DiscoverServices; empty before.
        /// </summary>
        public Service[] Services
        {
            get { lock (_lock) { return (Service[])_services.Clone(); } }
        }

        public bool DiscoveryPending
        {
            get { return _discoveryPending; }
        }

        public bool IsBondPending
        {
            get { return false; }
        }

        public bool Bonded
        {
            get { return _bonded; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Asks the device for its services (it must answer on its port) and returns those of the
        /// type asked for; RFCOMM gives every service, the serial port among them.
        /// </summary>
        public Service[] DiscoverServices(ServiceType type)
        {
            _discoveryPending = true;
            try
            {
                try
                {
                    using (TcpClient probe = new TcpClient())
                    {
                        probe.Connect(IPAddress.Loopback, _port);
                    }
                }
                catch (SocketException ex)
                {
                    throw new BlueToolsException(ErrorCode.ErrorCodeSdpDiscoveryFailed,
                        Name + ": service discovery failed: " + ex.Message);
                }

                lock (_lock)
                {
                    if (_serialService == null)
                        _serialService = new RemoteService(this, ServiceType.SerialPort);
                    _services = new Service[] { _serialService };
                }
                if (type == ServiceType.RFCOMM || type == ServiceType.SerialPort)
                    return new Service[] { _serialService };
                return new Service[0];
            }
            finally
            {
                _discoveryPending = false;
            }
        }

        public void Bond(string pin)
        {
            _bonded = true;
        }

        public void Unbond()
        {
            _bonded = false;
        }

        /// <summary>
        /// Raises Error about this device.
        /// </summary>
        internal void OnError()
        {
            BlueToolsEventHandler handler = Error;
            if (handler != null)
                handler(this, new DiscoveryEventArgs(this));
        }

        #endregion
    }
}
