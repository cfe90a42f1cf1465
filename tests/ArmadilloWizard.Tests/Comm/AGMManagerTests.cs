/*
 * Drives AGMNetworkManager and AGMBluetoothManager against the two units HM-0001 and HM-0002 that
 * the shared AGMDeviceFixture starts, whose ports each test instance publishes through environment
 * variables before any manager discovers. Each test builds its own manager through _Discover,
 * which runs one discovery round and collects the detected units, or through _Connect, which also
 * opens the unit's port and enters config mode. It then sends NMEA commands and asserts on the
 * AGMInfo fields and manager events that the unit's replies fill, and disposes the manager in a
 * finally block. The class belongs to the AGMDevice collection, so it never runs alongside other
 * tests that start devices or change those process-wide variables.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using ArmadilloWizardLib.Comm;
using ArmadilloWizardLib.Data;
using ArmadilloWizardLib.Dialogs;
using NMEAToolkit;
using NMEAToolkit.Commands;
using Xunit;

namespace ArmadilloWizard.Tests.Comm
{
    /// <summary>
    /// The network and Bluetooth managers against two units of the device stand-in.
    /// </summary>
    [Collection(AGMDeviceFixture.Collection)]
    public class AGMManagerTests : IClassFixture<AGMDeviceFixture>
    {
        /// <summary>
        /// Milliseconds allowed for each discovery or reply wait; a reply that arrives later fails
        /// the test.
        /// </summary>
        private const int WAIT = 10000;
        private readonly AGMDeviceFixture _device;

        /// <summary>
        /// xunit builds a new instance for each test but shares one fixture across the class, so
        /// every test sees the same ports.
        /// </summary>
        public AGMManagerTests(AGMDeviceFixture device)
        {
            _device = device;
            // Runs before every test, ahead of any discovery, so the managers look for the
            // fixture's units.
            _device.SetEnvironment();
        }

        #region Helpers

        /// <summary>
        /// A new manager of the given transport after one discovery; found gets the units detected.
        /// </summary>
        private static AGMManager _Discover(string transport, List<AGMInfo> found)
        {
            // Any transport other than "Network" gives the Bluetooth manager.
            AGMManager mgr = transport == "Network" ? (AGMManager)new AGMNetworkManager() : new AGMBluetoothManager();
            ManualResetEvent done = new ManualResetEvent(false);
            // found is locked in the handler so that detections raised from the manager's threads
            // cannot race on the list.
            mgr.AGMDetected += (s, agm) => { lock (found) found.Add(agm); };
            mgr.AGMDiscoveryCompleted += s => done.Set();
            // Both handlers are attached before discovery starts, so no early detection or
            // completion is missed.
            mgr.StartAGMDiscovery();
            // The caller owns the returned manager and must dispose it.
            Assert.True(done.WaitOne(WAIT), transport + " discovery did not complete");
            return mgr;
        }

        /// <summary>
        /// The named unit, its port open and in config mode (IDENT received).
        /// </summary>
        private static AGMInfo _Connect(string transport, string name, out AGMManager mgr)
        {
            List<AGMInfo> found = new List<AGMInfo>();
            mgr = _Discover(transport, found);
            // Single throws when the name is detected zero times or more than once, so a duplicate
            // detection also fails the test.
            AGMInfo agm = found.Single(a => a.AGMName == name);
            Assert.True(mgr.OpenPort(agm));
            // Needs the port opened on the line before.
            Assert.True(mgr.SetConfigMode(agm));
            return agm;
        }

        #endregion

        [Theory]
        [InlineData("Network")]
        [InlineData("Bluetooth")]
        public void DiscoveryListsBothUnitsByName(string transport)
        {
            List<AGMInfo> found = new List<AGMInfo>();
            AGMManager mgr = _Discover(transport, found);
            try
            {
                // Discovery order is not fixed, hence the sort; comparing whole sequences also
                // demands exactly two units with no duplicates.
                Assert.Equal(new[] { "HM-0001", "HM-0002" }, found.Select(a => a.AGMName).OrderBy(n => n));
            }
            finally { mgr.Dispose(); }
        }

        [Theory]
        [InlineData("Network")]
        [InlineData("Bluetooth")]
        public void ConfigModeGetsIdentAndParamRepliesFillAGMInfo(string transport)
        {
            AGMManager mgr;
            AGMInfo agm = _Connect(transport, "HM-0001", out mgr);
            try
            {
                // These fields come from the IDENT reply that SetConfigMode waited for.
                Assert.Equal(AGMInfo.CONFIG_MODE, agm.Mode);
                Assert.Equal("4.1.0.0", agm.FirmwareVersion);
                Assert.Equal("C", agm.Hardware);

                // The assertion right after relies on the two-argument SendCommand returning only
                // once the reply has been applied to agm.
                Assert.True(mgr.SendCommand(agm, new SetParam(PARAMETERS.SITENAME, "Site " + transport).Sentence));
                Assert.Equal("Site " + transport, agm.SiteName);
                Assert.True(mgr.SendCommand(agm, new SetParam(PARAMETERS.TIMEZONE, "-530").Sentence));
                // "-530" is read as minus 5 hours 30 minutes, so the expected offset is -5.5
                // hours.
                Assert.Equal(-5.5, agm.TimeOffset);
                Assert.True(mgr.SendCommand(agm, new SetParam(PARAMETERS.ANTEAUTODETECT, "0").Sentence));
                Assert.False(agm.TriggersOnAntennaE);
                Assert.True(mgr.SendCommand(agm, new GetParam(PARAMETERS.BOOTVERSION).Sentence));
                Assert.Equal("1.2.0", agm.BootLoaderVersion);
                Assert.True(mgr.SendCommand(agm, new GetParam(PARAMETERS.CUTOFFFREQ).Sentence));
                Assert.Equal(12.5f, agm.CutOffFrequency);
                // A reply to GetDefault is expected to land in the same AGMInfo field as a reply
                // to GetParam.
                Assert.True(mgr.SendCommand(agm, new GetDefault(PARAMETERS.AUTOMONDLY).Sentence));
                Assert.Equal(300, agm.AutoMonitorDelay);
                Assert.True(mgr.SendCommand(agm, new SetParam(PARAMETERS.INITIALREADY, "1").Sentence));
                Assert.True(agm.MonitorImmediatelyOnStartup);
                // SetDefault must leave the value that SetParam just set.
                Assert.True(mgr.SendCommand(agm, new SetDefault(PARAMETERS.INITIALREADY, "1").Sentence));
                Assert.True(agm.MonitorImmediatelyOnStartup);
            }
            finally { mgr.Dispose(); }
        }

        [Theory]
        [InlineData("Network")]
        [InlineData("Bluetooth")]
        public void StateRepliesLandInAGMInfoAndRaiseTheManagerEvents(string transport)
        {
            AGMManager mgr;
            AGMInfo agm = _Connect(transport, "HM-0002", out mgr);
            try
            {
                // AutoResetEvents, so each wait consumes exactly one signal from one reply.
                AutoResetEvent battery = new AutoResetEvent(false), gps = new AutoResetEvent(false),
                    fix = new AutoResetEvent(false), rtc = new AutoResetEvent(false);
                mgr.NMEA_STATEBATTERYReceived += (s, a, e) => battery.Set();
                mgr.NMEA_STATEGPSReceived += (s, a, e) => gps.Set();
                mgr.NMEA_STATEGPSFixReceived += (s, a, e) => fix.Set();
                mgr.NMEA_STATERTCTIMEReceived += (s, a, e) => rtc.Set();

                // The false form returns without waiting for the reply, so the wait is on the
                // event the reply raises; && skips the wait when the send itself fails.
                Func<GetState.STATES, WaitHandle, bool> ask = (state, reply) =>
                    mgr.SendCommand(agm, new GetState(state).Sentence, false) && reply.WaitOne(WAIT);
                Assert.True(ask(GetState.STATES.BATTERY, battery));
                Assert.Equal(15.8, agm.BatteryVoltage);
                Assert.True(ask(GetState.STATES.GPS, gps));
                Assert.Equal("Active", agm.GPSState);
                Assert.True(ask(GetState.STATES.GPSFIX, fix));
                Assert.True(agm.GPSInfo.ValidFix);
                Assert.Equal(Armadillo_DataFile.GPSQuality._3D_Fix, agm.GPSInfo.Quality);
                Assert.Equal(9, agm.GPSInfo.NumberOfSatellites);
                Assert.Equal(51.0447, agm.GPSInfo.Latitude);
                Assert.Equal(-114.0719, agm.GPSInfo.Longitude);
                Assert.True(ask(GetState.STATES.RTCTIME, rtc));
                Assert.False(agm.NoGPSSession);
                Assert.Equal(0, agm.CurrentFails);
                // INAND and MONITOR replies are waited for on AGMInfo's own events rather than on
                // manager events.
                Assert.True(ask(GetState.STATES.INAND, agm.evtStateINANDReceived));
                // 2147483648 is 2^31, and the remaining 1610612736 is three quarters of it.
                Assert.Equal(2147483648L, agm.DiskSize);
                Assert.Equal(1610612736L, agm.DiskSpaceRemaining);
                Assert.True(ask(GetState.STATES.MONITOR, agm.evtMonitorStatDone));
                Assert.Equal(3, agm.NumberOfPasses);
            }
            finally { mgr.Dispose(); }
        }

        [Fact]
        public void WakeAlarmIsSetAndCleared()
        {
            AGMManager mgr;
            AGMInfo agm = _Connect("Network", "HM-0002", out mgr);
            try
            {
                // As the hibernate wizard does: the unit's time first.
                DateTime unitUtc = DateTime.MinValue;
                AutoResetEvent time = new AutoResetEvent(false);
                mgr.NMEA_CURRENTTIMEReceived += (s, a, e) => { unitUtc = e.Message.CurrentUTCTime; time.Set(); };
                Assert.True(mgr.SendCommand(agm, new GETCURRENTTIME().Sentence, false) && time.WaitOne(WAIT));
                // The unit's clock must be within 10 seconds of the host's UTC.
                Assert.InRange((unitUtc - DateTime.UtcNow).TotalSeconds, -10, 10);

                // The unit answers SETWAKEALARM twice; the second reply confirms.
                DateTime wake = DateTime.Now.AddDays(1);
                // Drops the sub-second part so that the Equal below compares whole seconds.
                wake = new DateTime(wake.Year, wake.Month, wake.Day, wake.Hour, wake.Minute, wake.Second);
                Assert.True(mgr.SendCommand(agm, new SETWAKEALARM(wake).Sentence, false));
                // One wait per reply; the AutoResetEvent resets after each.
                Assert.True(agm.evtWakeUpStatReceived.WaitOne(WAIT) && agm.evtWakeUpStatReceived.WaitOne(WAIT));
                Assert.True(agm.WakeUpAlarmSet);
                Assert.Equal(wake, agm.WakeUpTime);

                // A day 0 counts as the 1st; past dates move to the next month.
                DateTime first = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1, 1, 0, 0);
                // Example: on the 15th, the 1st at 01:00 of this month has passed, so the expected
                // time is the 1st of next month at 01:00; shortly after midnight on the 1st it
                // stays today.
                if (first < DateTime.Now) first = first.AddMonths(1);
                // Written by hand because a DateTime cannot hold day 0.
                Assert.True(mgr.SendCommand(agm, NMEAStringTools.AddCRC("$AGMCOMM,SETWAKEALARM,0,1,0,0*"), false));
                Assert.True(agm.evtWakeUpStatReceived.WaitOne(WAIT) && agm.evtWakeUpStatReceived.WaitOne(WAIT));
                Assert.Equal(first, agm.WakeUpTime);

                Assert.True(mgr.SendCommand(agm, new CLEARWAKEALARM().Sentence, false));
                // Clearing gets one reply, unlike setting, which gets two.
                Assert.True(agm.evtWakeUpStatReceived.WaitOne(WAIT));
                Assert.False(agm.WakeUpAlarmSet);
                Assert.Equal(DateTime.MinValue, agm.WakeUpTime);
            }
            finally { mgr.Dispose(); }
        }

        [Fact]
        public void ClosePortReturnsAtOnceThePortReopensAndRefreshFindsTheUnitsAgain()
        {
            AGMManager mgr;
            // Cast so that networkPort can be read; only the Network transport yields this type.
            NetworkAGMInfo agm = (NetworkAGMInfo)_Connect("Network", "HM-0001", out mgr);
            try
            {
                Stopwatch watch = Stopwatch.StartNew();
                Assert.True(mgr.ClosePort(agm));
                // ClosePort must return well before this 5-second limit.
                Assert.True(watch.ElapsedMilliseconds < 5000, "ClosePort took " + watch.ElapsedMilliseconds + " ms");
                Assert.False(agm.networkPort.IsConnected);

                Assert.True(mgr.OpenPort(agm));
                Assert.True(mgr.SendCommand(agm, new SetParam(PARAMETERS.SITENAME, "Reopened").Sentence));
                Assert.Equal("Reopened", agm.SiteName);

                List<string> lost = new List<string>(), found = new List<string>();
                ManualResetEvent done = new ManualResetEvent(false);
                // Handlers are attached after the first discovery, so only the events raised by
                // Refresh are counted.
                mgr.AGMLost += (s, a) => { lock (lost) lost.Add(a.AGMName); };
                mgr.AGMDetected += (s, a) => { lock (found) found.Add(a.AGMName); };
                mgr.AGMDiscoveryCompleted += s => done.Set();
                Assert.True(mgr.Refresh());
                Assert.True(done.WaitOne(WAIT));
                // Refresh is expected to report every known unit as lost and then detect each one
                // again.
                Assert.Equal(new[] { "HM-0001", "HM-0002" }, lost.OrderBy(n => n));
                Assert.Equal(new[] { "HM-0001", "HM-0002" }, found.OrderBy(n => n));
                // Two entries means the rediscovered units replaced the old ones instead of being
                // added beside them.
                Assert.Equal(2, mgr.AGMList.Count);
                // Refresh leaves the port that was reopened above closed.
                Assert.False(agm.networkPort.IsConnected);
            }
            finally { mgr.Dispose(); }
        }

        [Fact]
        public void PollingWhileThePortOpensConnectsOnceAndTheReplyArrives()
        {
            // The summary wizard polls a unit on one thread while another opens its port; the two
            // connect at the same moment in most rounds.
            for (int i = 0; i < 20; i++)
            {
                List<AGMInfo> found = new List<AGMInfo>();
                // A fresh manager each round, so every round starts with the port closed.
                AGMManager mgr = _Discover("Network", found);
                try
                {
                    AGMInfo agm = found.Single(a => a.AGMName == "HM-0001");
                    ManualResetEvent go = new ManualResetEvent(false);
                    bool polled = false;
                    // The poll thread blocks on go so that its send starts at nearly the same
                    // moment as OpenPort.
                    Thread poll = new Thread(() => { go.WaitOne(); polled = mgr.SendCommand(agm, new GetState(GetState.STATES.BATTERY).Sentence, false); });
                    poll.Start();
                    go.Set();
                    Assert.True(mgr.OpenPort(agm));
                    poll.Join();
                    Assert.True(polled);
                    // No event signals this reply, so the voltage is polled until it turns
                    // positive or WAIT ms pass.
                    Assert.True(SpinWait.SpinUntil(() => agm.BatteryVoltage > 0, WAIT), "the polled battery reply");
                }
                finally { mgr.Dispose(); }
            }
        }

        [Fact]
        public void ConnectionClosedByTheUnitIsReportedAndThePortConnectsAgain()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // A bare port against a listener that accepts one connection and closes it at
                // once.
                NetworkSerialPort port = new NetworkSerialPort(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                ManualResetEvent error = new ManualResetEvent(false);
                port.NetworkError += s => error.Set();
                // BeginRead makes the connection; the listener queues it until AcceptTcpClient
                // takes it.
                port.BeginRead();
                listener.AcceptTcpClient().Close();
                Assert.True(error.WaitOne(WAIT));

                // Sends to the closed connection fail; after Disconnect the port connects afresh.
                Assert.ThrowsAny<Exception>(() => { for (int i = 0; i < 50; i++) { port.Send("x"); Thread.Sleep(100); } });
                port.Disconnect();
                // The listener is still listening, so this connect succeeds without another
                // accept.
                port.BeginRead();
                Assert.True(port.IsConnected);
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void UserChooseAGMConnectsToTheAddressEntered()
        {
            AGMNetworkManager mgr = new AGMNetworkManager();
            List<AGMInfo> found = new List<AGMInfo>();
            mgr.AGMDetected += (s, a) => found.Add(a);
            // Records the address the dialog was prefilled with, before the timer overwrites it.
            IPAddress offered = null;
            // Answers the dialog from its own message loop.
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
            // A WinForms timer ticks on the test thread's message loop, which runs while
            // UserChooseAGM shows the dialog modally.
            answer.Interval = 100;
            answer.Tick += (s, e) =>
            {
                Form_EnterIP dlg = Application.OpenForms.OfType<Form_EnterIP>().FirstOrDefault();
                // Until the dialog opens, each tick does nothing and the timer keeps running.
                if (dlg == null) return;
                // Stopped first so that a later tick cannot answer again.
                answer.Stop();
                offered = dlg.IP;
                dlg.IP = IPAddress.Loopback;
                dlg.Port = _device.Ports["HM-0002"];
                // Setting DialogResult closes the modal dialog and returns OK to UserChooseAGM.
                dlg.DialogResult = DialogResult.OK;
            };
            answer.Start();
            try
            {
                Assert.True(mgr.UserChooseAGM());
                string setting = ConfigurationManager.AppSettings[AGMNetworkManager.SETTING_DEFAULT_IP];
                Assert.Equal(IPAddress.Parse(String.IsNullOrEmpty(setting) ? "203.0.113.10" : setting), offered);
                // Exactly one detection is expected: the unit at the address entered.
                AGMInfo agm = found.Single();
                // The detection can come before the config reply, so AGMName is read only after
                // evtConfigReceived.
                Assert.True(agm.evtConfigReceived.WaitOne(WAIT));
                Assert.Equal("HM-0002", agm.AGMName);
            }
            finally
            {
                // Disposed in the finally block so that the timer cannot tick during a later test
                // on this thread.
                answer.Dispose();
                mgr.Dispose();
            }
        }
    }
}
