// Stand-in for the com.belnetix RemoteArmadilloService web-service proxy and its server: the remote-AGM
// directory (units named by the RemoteAGMs setting, on 127.0.0.1) and the licence server, which always refuses.
using System;
using System.Collections.Generic;
using System.Net;

namespace ArmadilloWizardLib.com.belnetix.services
{
    /// <summary>
    /// A unit reachable over the network.
    /// </summary>
    public class RemoteAGM4
    {
        public string Description { get; set; }
        public string IP { get; set; }
        public int Port { get; set; }
        public string AGMNumber { get; set; }
    }

    /// <summary>
    /// One AGM licence as the licence server lists it.
    /// </summary>
    public class LicenseDetails
    {
        public int AGMID { get; set; }
        public string AGMName { get; set; }
        public DateTime ExpiryDate { get; set; }
        public bool AllowLiveViewer { get; set; }
    }

    public class RemoteArmadilloService
    {
        public const string SETTING_REMOTE_AGMS = "RemoteAGMs";

        /// <summary>
        /// The units of the setting RemoteAGMs ("NAME:PORT,NAME:PORT"), each on 127.0.0.1:PORT;
        /// entries that are not NAME:PORT are skipped.
        /// </summary>
        public RemoteAGM4[] GetAvailableRemoteAGMs4()
        {
            List<RemoteAGM4> agms = new List<RemoteAGM4>();
            string setting = Settings.Read(SETTING_REMOTE_AGMS);
            if (setting == null)
                return agms.ToArray();

            foreach (string entry in setting.Split(','))
            {
                string item = entry.Trim();
                int colon = item.LastIndexOf(':');
                int port;
                if (colon > 0 && int.TryParse(item.Substring(colon + 1), out port))
                {
                    RemoteAGM4 agm = new RemoteAGM4();
                    agm.Description = item.Substring(0, colon);
                    agm.AGMNumber = item.Substring(0, colon);
                    agm.IP = IPAddress.Loopback.ToString();
                    agm.Port = port;
                    agms.Add(agm);
                }
            }
            return agms.ToArray();
        }

        /// <summary>
        /// The licence server: it refuses every request.
        /// </summary>
        public LicenseDetails[] GetAllAGMLicenses2(string user)
        {
            throw new WebException("The licence server refused the request for the AGM licences of [" + user + "].",
                WebExceptionStatus.ProtocolError);
        }
    }
}
