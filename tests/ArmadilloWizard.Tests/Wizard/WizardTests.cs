/*
 * Drives each wizard controller inside an AGMBatchForm through its buttons against
 * AGMDeviceFixture, which plays the units HM-0001 and HM-0002. Each test starts the fixture and
 * exports its settings with SetEnvironment before WizardHost.Run starts the UI thread. It then
 * selects units through _StartAndSelect and clicks Next, Prev, Refresh or Cancel through
 * WizardHost.Click. Results are checked on three levels: the controller's state, the panes'
 * private controls, and the sentences the device printed, which _DeviceSaid polls for. The
 * Collection attribute puts these tests in one xUnit collection, so they do not run in parallel
 * with each other.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using Xunit;

using ArmadilloWizard.Tests.Comm;
using ArmadilloWizardLib.Comm;
using ArmadilloWizardLib.Dialogs;
using ArmadilloWizardLib.Wizard_Controllers;
using ArmadilloWizardLib.Wizard_Pages;

using Method = ArmadilloWizardLib.Wizard_Pages.Panel_CommunicationSelection.CommunicationMethod;

namespace ArmadilloWizard.Tests.Wizard
{
    /// <summary>
    /// Each wizard in an AGMBatchForm, driven through its buttons against stubs/AGMDevice.
    /// </summary>
    [Collection(AGMDeviceFixture.Collection)]
    public class WizardTests
    {
        /// <summary>
        /// The same status cache file is given to every controller, and the headset test deletes it
        /// before and after it runs.
        /// </summary>
        private static readonly string CacheFile = Path.Combine(Path.GetTempPath(), "ArmadilloWizard.Tests AGM Status.txt");

        /// <summary>
        /// Shows the form with the controller, goes past the communication pane and selects the
        /// named units once both are listed.
        /// </summary>
        private static ListBox _StartAndSelect(AGMBatchForm form, AGMController ctl, params string[] select)
        {
            // The controller is set before Show, and the first Next moves past the communication
            // pane to the unit list.
            form.WizardController = ctl;
            form.Show();
            WizardHost.Click(form, "Button_Next");

            ListBox list = WizardHost.Field<Panel_ChooseAGMs>(ctl, "pane_ChooseAGMs").ListBox_DetectedAGMs;
            // The fixture plays two units, so the wait ends only when both have been found, or it
            // fails after WizardHost.TIMEOUT.
            WizardHost.WaitFor(delegate() { return list.Items.Count == 2; }, "two AGMs listed");
            foreach (string name in select)
            {
                // Units are matched by AGMName, so a requested name that is not listed is skipped
                // without an error.
                for (int i = 0; i < list.Items.Count; i++)
                    if (((AGMInfo)list.Items[i]).AGMName == name)
                        list.SetSelected(i, true);
            }
            return list;
        }

        /// <summary>
        /// The device prints what it receives and sends; its output is read asynchronously.
        /// </summary>
        private static void _DeviceSaid(AGMDeviceFixture device, string text)
        {
            // The output is polled until it contains the text. Sentences the device got start with
            // "<- " and sentences it sent start with "-> ", as the expected strings in these tests
            // show.
            WizardHost.WaitFor(delegate() { return device.Output.Contains(text); }, "the device's " + text);
        }

        [Theory]
        [InlineData(Method.Remote)]
        [InlineData(Method.Bluetooth)]
        public void Detection_ListsBothUnits(Method method)
        {
            // The fixture is disposed only after the UI thread and its form have finished.
            using (AGMDeviceFixture device = AGMDeviceFixture.Start("HM-0001", "HM-0002"))
            {
                device.SetEnvironment();
                WizardHost.Run(delegate()
                {
                    using (AGMBatchForm form = new AGMBatchForm())
                    {
                        // The communication method comes from the theory row, so detection is
                        // tried over Remote and over Bluetooth.
                        GetAGMSummaryController ctl = new GetAGMSummaryController(form.Panel_WizardPage, new SoundPlayer(), Size.Empty, Point.Empty, method, "Tests", CacheFile);
                        ListBox list = _StartAndSelect(form, ctl);

                        Assert.Equal(new[] { "HM-0001", "HM-0002" }, new[] { ((AGMInfo)list.Items[0]).AGMName, ((AGMInfo)list.Items[1]).AGMName });
                        // Next waits for a selection.
                        Assert.False(ctl.NextEnabled);
                        list.SetSelected(1, true);
                        Assert.True(ctl.NextEnabled);
                        Assert.Equal("HM-0002", ctl.AGMManager.SelectedAGMs[0].AGMName);

                        WizardHost.Click(form, "Button_Cancel");
                        // Cancel ends the form with DialogResult.Cancel.
                        Assert.Equal(DialogResult.Cancel, form.DialogResult);
                    }
                });
            }
        }

        [Fact]
        public void CommunicationPane_ShowsMessagesToUsers_AndRemoteToSuperUsers()
        {
            WizardHost.Run(delegate()
            {
                using (AGMBatchForm form = new AGMBatchForm())
                {
                    GetAGMSummaryController ctl = new GetAGMSummaryController(form.Panel_WizardPage, new SoundPlayer(), Size.Empty, Point.Empty, Method.USB, "Tests", CacheFile);
                    form.WizardController = ctl;
                    form.Show();
                    Panel_CommunicationSelection pane = WizardHost.Field<Panel_CommunicationSelection>(ctl, "pane_CommSelection");
                    // The access flags are set on the controller and are checked on the
                    // communication pane's own controls.
                    ctl.IsAuthenticatedUser = true;
                    ctl.IsAuthenticatedSuperUser = false;
                    Assert.True(WizardHost.Field<CheckBox>(pane, "CheckBox_ShowAGMMessages").Visible);
                    // A user who is not a super user sees the message checkbox but not the Remote
                    // option, which appears only once IsAuthenticatedSuperUser is set.
                    Assert.False(WizardHost.Field<RadioButton>(pane, "RadioButton_Remote").Visible);
                    ctl.IsAuthenticatedSuperUser = true;
                    Assert.True(WizardHost.Field<RadioButton>(pane, "RadioButton_Remote").Visible);
                    WizardHost.Click(form, "Button_Cancel");
                }
            });
        }

        [Fact]
        public void Detection_OverUSB_SearchesOnRefresh()
        {
            WizardHost.Run(delegate()
            {
                using (AGMBatchForm form = new AGMBatchForm())
                {
                    GetAGMSummaryController ctl = new GetAGMSummaryController(form.Panel_WizardPage, new SoundPlayer(), Size.Empty, Point.Empty, Method.USB, "Tests", CacheFile);
                    form.WizardController = ctl;
                    form.Show();
                    WizardHost.Click(form, "Button_Next");

                    // USB does not search on its own: the list waits for Refresh.
                    Panel_ChooseAGMs pane = WizardHost.Field<Panel_ChooseAGMs>(ctl, "pane_ChooseAGMs");
                    Assert.Equal(Panel_ChooseAGMs.DETECTION_MODE.DONE_SEARCHING, pane.PanelMode);
                    Assert.True(ctl.RefreshEnabled);

                    bool completed = false;
                    // The handler is attached before Refresh is clicked so that the completion
                    // cannot be missed.
                    ctl.AGMManager.AGMDiscoveryCompleted += delegate(object sender) { completed = true; };
                    WizardHost.Click(form, "Button_Refresh");
                    // The wait needs both the completion event and Refresh enabled again before
                    // the mode is checked.
                    WizardHost.WaitFor(delegate() { return completed && ctl.RefreshEnabled; }, "USB discovery completed");
                    Assert.Equal(Panel_ChooseAGMs.DETECTION_MODE.DONE_SEARCHING, pane.PanelMode);

                    // With no unit on any port the pane says so.
                    System.Collections.Generic.List<Form> messages = Application.OpenForms.Cast<Form>().Where(f => f is global::GarlaRo.Dialogs.MessageForm).ToList();
                    Assert.True(pane.ListBox_DetectedAGMs.Items.Count > 0 || messages.Count == 1);
                    messages.ForEach(f => f.Close());
                    WizardHost.Click(form, "Button_Cancel");
                }
            });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Hibernate_SetsOrClearsTheWakeAlarm(bool clear)
        {
            using (AGMDeviceFixture device = AGMDeviceFixture.Start("HM-0001", "HM-0002"))
            {
                device.SetEnvironment();
                WizardHost.Run(delegate()
                {
                    using (AGMBatchForm form = new AGMBatchForm())
                    {
                        HibernateAGMsController ctl = new HibernateAGMsController(form.Panel_WizardPage, new SoundPlayer(), Size.Empty, Point.Empty, null, Method.Remote, "Tests", CacheFile);
                        _StartAndSelect(form, ctl, "HM-0001");
                        AGMInfo agm = ctl.AGMManager.SelectedAGMs[0];

                        // Next comes on once the unit's clock has been read.
                        WizardHost.Click(form, "Button_Next");
                        Panel_ChooseWakeUpTimeWithOffset pane = WizardHost.Field<Panel_ChooseWakeUpTimeWithOffset>(ctl, "pane_ChooseTime");
                        // Next is taken as ready only once the pane's CurrentAGMTime equals the
                        // controller's private _agmCurrentTime.
                        WizardHost.WaitFor(delegate() { return ctl.NextEnabled && pane.CurrentAGMTime == WizardHost.Field<DateTime>(ctl, "_agmCurrentTime"); }, "the unit's time");

                        // The picker shows local time; the unit is sent local time less the offset.
                        DateTime wakeUp = pane.CurrentAGMTime.AddDays(1);
                        if (clear)
                            pane.ClearWakeUpAlarm = true;
                        else
                            WizardHost.Field<DateTimePicker>(pane, "dateTimePicker_WakeUpTime").Value = wakeUp.AddHours(pane.OffsetHours);

                        // Runs the hibernation and returns when it is done.
                        WizardHost.Click(form, "Button_Next");
                        // A single Next runs the hibernation to the end, so the wizard is done by
                        // the time it returns.
                        Assert.True(ctl.IsWizardDone);

                        if (clear)
                        {
                            // Clearing leaves WakeUpAlarmSet false, the device receives
                            // CLEARWAKEALARM, and no SHUTDOWN appears in the output.
                            Assert.False(agm.WakeUpAlarmSet);
                            _DeviceSaid(device, "<- $AGMCOMM,CLEARWAKEALARM");
                            Assert.DoesNotContain("SHUTDOWN", device.Output);
                        }
                        else
                        {
                            // Setting the alarm records the time without the offset on the unit,
                            // sends SETWAKEALARM, and the device then reports SHUTDOWN.
                            Assert.True(agm.WakeUpAlarmSet);
                            Assert.Equal(wakeUp, agm.WakeUpTime);
                            _DeviceSaid(device, "<- $AGMCOMM,SETWAKEALARM,");
                            _DeviceSaid(device, "-> $AGM,SHUTDOWN");
                        }

                        WizardHost.Click(form, "Button_Next"); // Done
                        // The Done click ends the form with DialogResult.OK.
                        Assert.Equal(DialogResult.OK, form.DialogResult);
                    }
                });
            }
        }

        [Fact]
        public void Hibernate_ReadsTheTimeAgainAfterPrev_AndReportsAClearThatCouldNotBeSent()
        {
            using (AGMDeviceFixture device = AGMDeviceFixture.Start("HM-0001", "HM-0002"))
            {
                device.SetEnvironment();
                WizardHost.Run(delegate()
                {
                    using (AGMBatchForm form = new AGMBatchForm())
                    {
                        HibernateAGMsController ctl = new HibernateAGMsController(form.Panel_WizardPage, new SoundPlayer(), Size.Empty, Point.Empty, null, Method.Remote, "Tests", CacheFile);
                        _StartAndSelect(form, ctl, "HM-0001");
                        AGMInfo agm = ctl.AGMManager.SelectedAGMs[0];

                        // Back to the list once the time is read, and on again: Next comes on again.
                        WizardHost.Click(form, "Button_Next");
                        WizardHost.WaitFor(delegate() { return ctl.NextEnabled; }, "the unit's time");
                        // Going back with Prev and forward with Next reads the time again, and
                        // Next has to come on a second time.
                        WizardHost.Click(form, "Button_Prev");
                        WizardHost.Click(form, "Button_Next");
                        WizardHost.WaitFor(delegate() { return ctl.NextEnabled; }, "the unit's time again");

                        // The unit goes away before the alarm is cleared.
                        WizardHost.Field<Panel_ChooseWakeUpTimeWithOffset>(ctl, "pane_ChooseTime").ClearWakeUpAlarm = true;
                        // The device is stopped and the unit's port is closed, so the clear
                        // command cannot be sent.
                        device.Dispose();
                        ctl.AGMManager.ClosePort(agm);
                        WizardHost.Click(form, "Button_Next");

                        ListBox status = WizardHost.Field<ListBox>(WizardHost.Field<Panel_Progress>(ctl, "pane_Progress"), "ListBox_Status");
                        // The progress lines are copied to strings so they can be searched.
                        string[] lines = status.Items.Cast<object>().Select(i => i.ToString()).ToArray();
                        // The failure is listed under the unit's name, and the success line is
                        // absent.
                        Assert.Contains("HM-0001: Failed to set hibernate time: Failed to send Clear Wake Up command", lines);
                        Assert.DoesNotContain("HM-0001: Done Clearing Wake Up Alarms", lines);
                        // Here the form is closed directly, and not through a Done click.
                        form.Close();
                    }
                });
            }
        }

        [Theory]
        [InlineData(Method.Remote)]
        [InlineData(Method.Bluetooth)]
        public void Summary_ShowsOneTabPerUnitWithItsValues(Method method)
        {
            using (AGMDeviceFixture device = AGMDeviceFixture.Start("HM-0001", "HM-0002"))
            {
                device.SetEnvironment();
                WizardHost.Run(delegate()
                {
                    using (AGMBatchForm form = new AGMBatchForm())
                    {
                        // The controller is held as its base type AGMController.
                        AGMController ctl = new GetAGMSummaryController(form.Panel_WizardPage, new SoundPlayer(), Size.Empty, Point.Empty, method, "Tests", CacheFile);
                        // Set through the base type, it still reaches the summary pane.
                        ctl.IsAuthenticatedUser = true;
                        _StartAndSelect(form, ctl, "HM-0001", "HM-0002");
                        WizardHost.Click(form, "Button_Next");
                        // One Next after the selection runs the summary and finishes the wizard.
                        Assert.True(ctl.IsWizardDone);

                        // The search covers the whole form and finds one info panel per selected
                        // unit.
                        System.Collections.Generic.List<Panel_AGMInfo> panels = WizardHost.Find<Panel_AGMInfo>(form);
                        Assert.Equal(2, panels.Count);
                        foreach (Panel_AGMInfo panel in panels)
                        {
                            AGMInfo agm = panel.AGM;
                            // Polling fills in the battery voltage and firmware, and the wait
                            // lasts until both have values.
                            WizardHost.WaitFor(delegate() { return agm.BatteryVoltage > 0 && agm.FirmwareVersion != ""; }, "polled values");
                            // Asked whether it monitors, an idle unit also reports Ready.
                            WizardHost.WaitFor(delegate() { return WizardHost.Field<LEDPanel_AGMState>(panel, "LedPanel_AGMState").State == LEDPanel_AGMState.AGMState.Ready; }, "state Ready");
                            // One more pump runs before the tree texts are read.
                            Application.DoEvents();
                            // The node texts are built from the unit's own values, for example
                            // "Voltage: " + the voltage + " V".
                            Assert.Equal("Voltage: " + agm.BatteryVoltage + " V", WizardHost.Field<Infragistics.Win.UltraWinTree.UltraTreeNode>(panel, "_nodeBatteryVoltage").Text);
                            Assert.Equal("Firmware: " + agm.FirmwareVersion, WizardHost.Field<Infragistics.Win.UltraWinTree.UltraTreeNode>(panel, "_nodeFirmwareVersion").Text);
                            // Authenticated users see the States group, once.
                            Assert.Equal(10, WizardHost.Field<Infragistics.Win.UltraWinTree.UltraTree>(panel, "tree_Info").Nodes.Count);
                        }
                        // The panels come in the order of the unit names, HM-0001 first.
                        Assert.Equal(new[] { "HM-0001", "HM-0002" }, new[] { panels[0].AGM.AGMName, panels[1].AGM.AGMName });

                        WizardHost.Click(form, "Button_Next"); // Done
                        form.Close();
                    }
                });
                // Closing the form closes the network connections.
                if (method == Method.Remote)
                    _DeviceSaid(device, "<- $AGMCOMM,SETSTREAM,AGMDATA,0");
            }
        }

        [Fact]
        public void Headset_RunsItsPanes()
        {
            // The live viewer status file is named through the LiveViewerStatusFile variable. Both
            // files are deleted first so that an old note cannot satisfy the wait.
            string statusFile = Path.Combine(Path.GetTempPath(), "ArmadilloWizard.Tests LiveViewer.txt");
            File.Delete(statusFile);
            File.Delete(CacheFile);
            Environment.SetEnvironmentVariable("LiveViewerStatusFile", statusFile);
            try
            {
                using (AGMDeviceFixture device = AGMDeviceFixture.Start("HM-0001", "HM-0002"))
                {
                    device.SetEnvironment();
                    WizardHost.Run(delegate()
                    {
                        using (AGMBatchForm form = new AGMBatchForm())
                        {
                            ConnectToBTHeadsetController ctl = new ConnectToBTHeadsetController(form.Panel_WizardPage, new SoundPlayer(), Size.Empty, Point.Empty, Method.Remote, "Tests", CacheFile);
                            _StartAndSelect(form, ctl, "HM-0002");
                            // Before Next the current pane is the unit list, and after one Next it
                            // is the summary, with the wizard done and the button reading "Done".
                            Assert.IsType<Panel_ChooseAGMs>(ctl.currentPane);
                            WizardHost.Click(form, "Button_Next");

                            Assert.IsType<Panel_AGMInfo_Summary>(ctl.currentPane);
                            Assert.True(ctl.IsWizardDone);
                            Assert.Equal("Done", WizardHost.Field<Button>(form, "Button_Next").Text);
                            // The status note goes to the live viewer, or to the cache file when offline.
                            WizardHost.WaitFor(delegate()
                            {
                                // Either file is accepted if it names HM-0002 and contains the
                                // headset message.
                                foreach (string file in new[] { statusFile, CacheFile })
                                    if (File.Exists(file) && File.ReadAllText(file).Contains("HM-0002") && File.ReadAllText(file).Contains("Connecting to Bluetooth Headset"))
                                        return true;
                                return false;
                            }, "the status note");
                            form.Close();
                        }
                    });
                }
            }
            finally
            {
                // The finally block clears the variable and deletes both files, even when the test
                // fails.
                Environment.SetEnvironmentVariable("LiveViewerStatusFile", null);
                File.Delete(statusFile);
                File.Delete(CacheFile);
            }
        }

        [Fact]
        public void AGM2_FinishesWithTheChosenPort()
        {
            WizardHost.Run(delegate()
            {
                using (AGMBatchForm form = new AGMBatchForm())
                {
                    AGM2Controller ctl = new AGM2Controller(form.Panel_WizardPage, new SoundPlayer(), Size.Empty, Point.Empty, Method.USB);
                    // This controller is set through WizardController2, not WizardController.
                    form.WizardController2 = ctl;
                    form.Show();
                    Panel_ChooseAGM2s pane = WizardHost.Field<Panel_ChooseAGM2s>(ctl, "pane_ChooseAGMs");

                    // The machine's first serial port is offered, or nothing when it has none.
                    string[] ports = SerialPort.GetPortNames();
                    // The pane offers the first name from SerialPort.GetPortNames, or null when
                    // the machine has no serial port.
                    Assert.Equal(ports.Length > 0 ? ports[0] : null, pane.SelectedPort);

                    // Without a port the wizard stays open.
                    pane.SelectedPort = null;
                    WizardHost.Click(form, "Button_Next");
                    Assert.False(ctl.IsWizardDone);
                    Assert.Empty(ctl.AGMManager.SelectedAGMs);

                    // The wizard does not open the port, so a machine without one lists a name of
                    // its own: the chosen port is followed on every machine.
                    string port = ports.Length > 0 ? ports[0] : "/dev/ttyS0";
                    // The fallback name is added to the combo box only when there are no ports, so
                    // it is among the offered items before it is chosen.
                    if (ports.Length == 0)
                        WizardHost.Field<ComboBox>(pane, "comboBox_COMPorts").Items.Add(port);
                    pane.SelectedPort = port;
                    WizardHost.Click(form, "Button_Next");
                    Assert.True(ctl.IsWizardDone);
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    // The selected entry is an AGM2SerialPortInfo whose Port has the chosen name.
                    Assert.Equal(port, ((AGM2SerialPortInfo)ctl.AGMManager.SelectedAGMs[0]).Port.PortName);
                }
            });
        }

        [Fact]
        public void MessageMonitor_ShowsTrafficAndSendsATypedCommand()
        {
            using (AGMDeviceFixture device = AGMDeviceFixture.Start("HM-0001", "HM-0002"))
            {
                device.SetEnvironment();
                WizardHost.Run(delegate()
                {
                    using (AGMBatchForm form = new AGMBatchForm())
                    {
                        GetAGMSummaryController ctl = new GetAGMSummaryController(form.Panel_WizardPage, new SoundPlayer(), new Size(500, 300), new Point(10, 10), Method.Remote, "Tests", CacheFile);
                        ctl.IsAuthenticatedUser = true;
                        // Ticking the message checkbox before starting opens a
                        // MessageMonitoringForm by the time the units are listed.
                        WizardHost.Field<CheckBox>(WizardHost.Field<Panel_CommunicationSelection>(ctl, "pane_CommSelection"), "CheckBox_ShowAGMMessages").Checked = true;
                        _StartAndSelect(form, ctl, "HM-0001");

                        MessageMonitoringForm monitor = null;
                        // The monitor is found among the open forms, and the last match is kept.
                        foreach (Form f in Application.OpenForms)
                            if (f is MessageMonitoringForm)
                                monitor = (MessageMonitoringForm)f;
                        Assert.NotNull(monitor);
                        ListBox messages = WizardHost.Field<ListBox>(monitor, "ListBox_Messages");

                        // The unit has to be open: leaving the list opens it and reads its settings.
                        WizardHost.Click(form, "Button_Next");
                        // A non-empty firmware version is the sign that the unit has been opened
                        // and its settings read.
                        WizardHost.WaitFor(delegate() { return ctl.AGMManager.SelectedAGMs[0].FirmwareVersion != ""; }, "the unit opened");

                        // The Checksum button completes the typed sentence.
                        WizardHost.Field<TextBox>(monitor, "TextBox_TestCommand").Text = "AGMCOMM,GETPARAM,FACTORYID";
                        WizardHost.Field<Button>(monitor, "Button_AddChecksum").PerformClick();
                        // The button adds the leading "$" and the "*" checksum suffix to the typed
                        // text, and "*07" is the expected result for this sentence.
                        Assert.Equal("$AGMCOMM,GETPARAM,FACTORYID*07", WizardHost.Field<TextBox>(monitor, "TextBox_TestCommand").Text);
                        WizardHost.Field<Button>(monitor, "Button_Test").PerformClick();

                        // The wait lasts until the monitor lists both the sentence sent and a
                        // PARAM reply, each line starting with the unit's name.
                        WizardHost.WaitFor(delegate()
                        {
                            bool sent = false, received = false;
                            foreach (object item in messages.Items)
                            {
                                sent |= item.ToString().StartsWith("HM-0001: Send: $AGMCOMM,GETPARAM,FACTORYID*07");
                                received |= item.ToString().StartsWith("HM-0001: Rcv: $AGM,PARAM,41,");
                            }
                            return sent && received;
                        }, "the sent and received sentences");
                        // The device's own output confirms that it received the sentence as sent.
                        _DeviceSaid(device, "<- $AGMCOMM,GETPARAM,FACTORYID*07");

                        form.Close();
                        // Stopping the wizard closes the monitor.
                        Assert.True(monitor.IsDisposed);
                    }
                });
            }
        }
    }
}
