using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace ArmadilloWizard.Tests.Comm
{
    /// <summary>
    /// Tests that start the device stand-in or set the process-wide settings it is reached through
    /// (environment variables) run one at a time.
    /// </summary>
    [CollectionDefinition(AGMDeviceFixture.Collection, DisableParallelization = true)]
    public class AGMDeviceCollection
    {
    }

    /// <summary>
    /// Runs stubs/AGMDevice/bin/AGMDevice.exe with mono, one unit per name, each on a free port of
    /// 127.0.0.1; the constructor returns once every unit prints its "listening" line, Dispose kills
    /// the process. Use it as a class fixture, or Start(...) with "using" for a device of one's own.
    /// </summary>
    public class AGMDeviceFixture : IDisposable
    {
        public const string Collection = "AGMDevice";
        public const string SETTING_REMOTE_AGMS = "RemoteAGMs";
        public const string SETTING_BLUETOOTH_DEVICES = "BlueToolsDevices";

        private readonly Process _process;
        private readonly List<string> _output = new List<string>();
        private readonly ManualResetEvent _ready = new ManualResetEvent(false);
        private int _listening;

        /// <summary>
        /// The port each unit listens on, by name.
        /// </summary>
        public readonly Dictionary<string, int> Ports = new Dictionary<string, int>();

        /// <summary>
        /// Units HM-0001 and HM-0002 (the class-fixture form).
        /// </summary>
        public AGMDeviceFixture()
            : this(new[] { "HM-0001", "HM-0002" })
        {
        }

        /// <summary>
        /// A device of one's own with the named units; dispose it when done.
        /// </summary>
        public static AGMDeviceFixture Start(params string[] units)
        {
            return new AGMDeviceFixture(units);
        }

        private AGMDeviceFixture(string[] units)
        {
            List<string> args = new List<string>();
            args.Add("\"" + ExePath + "\"");
            foreach (string unit in units)
            {
                Ports[unit] = FreePort();
                args.Add(unit + ":" + Ports[unit]);
            }

            ProcessStartInfo info = new ProcessStartInfo("mono", String.Join(" ", args));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.CreateNoWindow = true;
            _process = new Process();
            _process.StartInfo = info;
            _process.OutputDataReceived += (s, e) => _Line(e.Data, units.Length);
            _process.ErrorDataReceived += (s, e) => _Line(e.Data, units.Length);
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            if (!_ready.WaitOne(30000))
            {
                Dispose();
                throw new InvalidOperationException("The AGM device stand-in did not start:\n" + Output);
            }
        }

        /// <summary>
        /// "NAME:PORT,NAME:PORT", the value of the RemoteAGMs and BlueToolsDevices settings.
        /// </summary>
        public string Setting
        {
            get
            {
                List<string> units = new List<string>();
                foreach (KeyValuePair<string, int> unit in Ports)
                    units.Add(unit.Key + ":" + unit.Value);
                return String.Join(",", units);
            }
        }

        /// <summary>
        /// Everything the device printed so far.
        /// </summary>
        public string Output
        {
            get { lock (_output) { return String.Join("\n", _output); } }
        }

        /// <summary>
        /// Points the network discovery (RemoteAGMs) and the Bluetooth discovery (BlueToolsDevices)
        /// at these units. Call it before the managers discover.
        /// </summary>
        public void SetEnvironment()
        {
            Environment.SetEnvironmentVariable(SETTING_REMOTE_AGMS, Setting);
            Environment.SetEnvironmentVariable(SETTING_BLUETOOTH_DEVICES, Setting);
        }

        /// <summary>
        /// stubs/AGMDevice/bin/AGMDevice.exe, found by walking up from the test assembly's folder.
        /// </summary>
        public static string ExePath
        {
            get
            {
                string exe = Path.Combine("stubs", "AGMDevice", "bin", "AGMDevice.exe");
                // CodeBase is where the assembly was built to, also when the runner shadow-copies it.
                string assembly = new Uri(typeof(AGMDeviceFixture).Assembly.CodeBase).LocalPath;
                DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(assembly));
                for (; dir != null; dir = dir.Parent)
                {
                    if (File.Exists(Path.Combine(dir.FullName, exe)))
                        return Path.Combine(dir.FullName, exe);
                }
                throw new FileNotFoundException("Build stubs/AGMDevice/AGMDevice.csproj first: " + exe + " was not found above the test assembly.");
            }
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void _Line(string line, int units)
        {
            if (line == null)
                return;
            lock (_output)
            {
                _output.Add(line);
                if (line.Contains("] listening on 127.0.0.1:") && ++_listening == units)
                    _ready.Set();
            }
        }

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                {
                    _process.Kill();
                    _process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            _process.Dispose();
        }
    }
}
