// Stand-in for the outside Bluetooth library's Manager and License: the one manager of this machine's radios.
using System;

namespace Franson.BlueTools
{
    /// <summary>
    /// The process-wide manager. It has one radio (Network), which is on.
    /// </summary>
    public class Manager
    {
        private static readonly object _lock = new object();
        private static Manager _manager;

        private readonly Network[] _networks = new Network[] { new Network() };

        private Manager()
        {
        }

        public static Manager GetManager()
        {
            lock (_lock)
            {
                if (_manager == null)
                    _manager = new Manager();
                return _manager;
            }
        }

        public Network[] Networks
        {
            get { return _networks; }
        }
    }

    /// <summary>
    /// The radio library's licence. The stand-in takes any key.
    /// </summary>
    public class License
    {
        public string LicenseKey { get; set; }
    }
}
