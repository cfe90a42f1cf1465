/*
 * Checks the rules of single wizard panes and dialogs, each built on its own and exercised through
 * WizardHost.Run on an STA thread with the themes loaded. Private controls are reached through
 * WizardHost.Field, so the tests depend on those field names. The rules covered are the wake-up
 * picker's bounds and locking, the AGM list's selection limit, filter and cross-thread updates,
 * and the time zone dialog. They also cover the job and choice pages, the LED animation frames,
 * the info tree per access level and one progress line per unit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

using Infragistics.Win.UltraWinTree;

using ArmadilloWizardLib.Comm;
using ArmadilloWizardLib.Data;
using ArmadilloWizardLib.Dialogs;
using ArmadilloWizardLib.Wizard_Pages;

namespace ArmadilloWizard.Tests.Wizard
{
    /// <summary>
    /// The rules the wizard pages rest on.
    /// </summary>
    public class PageRuleTests
    {
        /// <summary>
        /// Builds a pane that is not hosted in any form and adds one AGMInfo per name, in the order
        /// given.
        /// </summary>
        private static Panel_ChooseAGMs _ListOf(params string[] names)
        {
            Panel_ChooseAGMs pane = new Panel_ChooseAGMs();
            foreach (string name in names)
            {
                AGMInfo agm = new AGMInfo();
                agm.AGMName = name;
                pane.AddAGMToListBox(agm);
            }
            return pane;
        }

        [Fact]
        public void TimePane_ShowsUnitTimePlusOffset_WithinThirtyDays()
        {
            WizardHost.Run(delegate()
            {
                Panel_ChooseWakeUpTimeWithOffset pane = new Panel_ChooseWakeUpTimeWithOffset();
                DateTimePicker picker = WizardHost.Field<DateTimePicker>(pane, "dateTimePicker_WakeUpTime");
                // The unit's clock is set to 08:00 today.
                DateTime unit = DateTime.Today.AddHours(8);

                pane.CurrentAGMTime = unit;
                pane.OffsetHours = 2;
                // The lower bound is the unit time plus the offset, 08:00 + 2 h = 10:00 today, and
                // the upper bound is 30 days after that.
                Assert.Equal(unit.AddHours(2), picker.MinDate);
                Assert.Equal(unit.AddHours(2).AddDays(30), picker.MaxDate);
                // The time shown is the one used when the user keeps it.
                Assert.Equal(unit.AddHours(2), pane.WakeUpDate);

                // After the user picks a time, a new offset moves only the bounds.
                picker.Value = unit.AddDays(3);
                // The new offset of -5 moves the lower bound to 03:00 today, while the value the
                // user chose, three days ahead at 08:00, is kept.
                pane.OffsetHours = -5;
                Assert.Equal(unit.AddHours(-5), picker.MinDate);
                Assert.Equal(unit.AddDays(3), pane.WakeUpDate);
            });
        }

        [Fact]
        public void TimePane_FollowsAUnitTimeMonthsAhead_AndStaysLockedWhileClearing()
        {
            WizardHost.Run(delegate()
            {
                Panel_ChooseWakeUpTimeWithOffset pane = new Panel_ChooseWakeUpTimeWithOffset();
                DateTimePicker picker = WizardHost.Field<DateTimePicker>(pane, "dateTimePicker_WakeUpTime");
                // The unit's clock is 40 days ahead of today.
                DateTime unit = DateTime.Today.AddDays(40);

                pane.CurrentAGMTime = unit;
                // With no offset set, the lower bound and the shown date both follow the unit
                // time, even this far ahead.
                Assert.Equal(unit, picker.MinDate);
                Assert.Equal(unit, pane.WakeUpDate);

                // A new offset or unit time does not unlock the picker while clearing.
                pane.ClearWakeUpAlarm = true;
                pane.OffsetHours = 2;
                // Once clearing is chosen the picker stays disabled, and changing the offset does
                // not turn it back on.
                Assert.False(picker.Enabled);
            });
        }

        [Fact]
        public void AGMList_KeepsTheFirstSelectionsUpToTheLimit()
        {
            WizardHost.Run(delegate()
            {
                // Eight units are listed and the limit is then set to three.
                Panel_ChooseAGMs pane = _ListOf("HM-0", "HM-1", "HM-2", "HM-3", "HM-4", "HM-5", "HM-6", "HM-7");
                pane.MaxSelectedItems = 3;
                // Five rows are selected in order. The first three (1, 2 and 4) are kept and rows
                // 6 and 7 are refused, not used to displace earlier picks.
                foreach (int i in new[] { 1, 2, 4, 6, 7 })
                    pane.ListBox_DetectedAGMs.SetSelected(i, true);
                Assert.Equal(new[] { 1, 2, 4 }, new List<int>(_Indices(pane.ListBox_DetectedAGMs)).ToArray());
                Assert.Equal("# AGMs Selected: 3", pane.Label_SelectedAGMs.Text);

                // A negative limit is ignored, so the limit stays at 3.
                pane.MaxSelectedItems = -1;
                Assert.Equal(3, pane.MaxSelectedItems);
                pane.MaxSelectedItems = 1;
                // A limit of one switches the list to single selection.
                Assert.Equal(SelectionMode.One, pane.ListBox_DetectedAGMs.SelectionMode);
            });
        }

        /// <summary>
        /// Copies SelectedIndices into a typed sequence so it can be turned into a List&lt;int&gt;.
        /// </summary>
        private static IEnumerable<int> _Indices(ListBox list)
        {
            foreach (int i in list.SelectedIndices)
                yield return i;
        }

        /// <summary>
        /// The prefix matches without regard to case. For example "hm" matches HM-0001 and HM-0002,
        /// "HM-0002" matches only that unit, "AGM" matches AGM-7, and "x" matches nothing.
        /// </summary>
        [Theory]
        [InlineData("hm", 2)]
        [InlineData("HM-0002", 1)]
        [InlineData("AGM", 1)]
        [InlineData("x", 0)]
        public void AGMList_FiltersByNamePrefix_AnyCase(string prefix, int shown)
        {
            WizardHost.Run(delegate()
            {
                Panel_ChooseAGMs pane = _ListOf("HM-0001", "HM-0002", "AGM-7");
                pane.textBox_PreFilter.Text = prefix;
                pane.CheckBox_FilterAGMs.Checked = true;
                Assert.Equal(shown, pane.ListBox_DetectedAGMs.Items.Count);

                // Units found later go through the same filter; all come back when it is off.
                AGMInfo late = new AGMInfo();
                late.AGMName = "hm-0003";
                pane.AddAGMToListBox(late);
                // The late "hm-0003" is shown only for the "hm" prefix, because the longer
                // "HM-0002" prefix and the others do not match it.
                Assert.Equal(shown + (prefix == "hm" ? 1 : 0), pane.ListBox_DetectedAGMs.Items.Count);
                pane.CheckBox_FilterAGMs.Checked = false;
                // Turning the filter off shows all four units, including those hidden while it was
                // on.
                Assert.Equal(4, pane.ListBox_DetectedAGMs.Items.Count);
            });
        }

        [Fact]
        public void AGMList_TakesUnitChangesFromOtherThreads_WhileUnitsComeAndGo()
        {
            WizardHost.Run(delegate()
            {
                Panel_ChooseAGMs pane = _ListOf();
                using (Form form = new Form())
                {
                    // The pane is placed in a shown form so that its window handle exists while
                    // another thread changes a unit.
                    form.Controls.Add(pane);
                    form.Show();
                    // Hidden by the filter, the units are only tracked; the changed one is the last.
                    pane.CheckBox_FilterAGMs.Checked = true;
                    AGMInfo changed = null;
                    // While the filter is on, 2000 units are added and hidden, and the unit left
                    // in changed is the last of them.
                    for (int i = 0; i < 2000; i++)
                    {
                        changed = new AGMInfo();
                        changed.AGMName = "HM-" + i;
                        pane.AddAGMToListBox(changed);
                    }
                    Exception error = null;
                    bool done = false;
                    // The worker keeps setting JobName on a hidden unit from a thread other than
                    // the UI thread, and it keeps the first exception it sees.
                    System.Threading.Thread unit = new System.Threading.Thread(delegate()
                    {
                        try
                        {
                            while (!done)
                                changed.JobName = "Job";
                        }
                        catch (Exception e)
                        {
                            error = e;
                        }
                    });
                    unit.Start();
                    AGMInfo other = new AGMInfo();
                    other.AGMName = "HM-X";
                    // Meanwhile the UI thread adds and removes another unit, pumping messages each
                    // time. It stops early if the worker has failed.
                    for (int i = 0; i < 1000 && error == null; i++)
                    {
                        pane.AddAGMToListBox(other);
                        pane.RemoveAGMFromListBox(other);
                        Application.DoEvents();
                    }
                    done = true;
                    // Messages are pumped while waiting instead of calling Join, so a worker
                    // waiting on a call made to this thread can still finish.
                    while (unit.IsAlive)
                        Application.DoEvents();
                    Assert.Null(error);
                }
            });
        }

        [Fact]
        public void TimeZoneDialog_ShowsAZoneFourteenHoursAhead()
        {
            WizardHost.Run(delegate()
            {
                MichaelBrumm.Win32.Win32TimeZone zone = null;
                // The loop keeps the last zone whose current UTC offset is +14 hours, and the
                // assert below needs at least one such zone.
                foreach (MichaelBrumm.Win32.Win32TimeZone tz in global::GarlaRo.RegistryTimeZones.GetTimeZones())
                    if (tz.GetUtcOffset(DateTime.Now) == TimeSpan.FromHours(14))
                        zone = tz;
                Assert.NotNull(zone);
                using (Form_ChooseTimeZone dlg = new Form_ChooseTimeZone())
                {
                    dlg.SelectedTimeZone = zone;
                    // Selecting the zone sets the hours spinner to 14 and the list selection to
                    // that zone.
                    Assert.Equal(14m, WizardHost.Field<NumericUpDown>(dlg, "UpDown_Hours").Value);
                    Assert.Equal(zone.ToString(), WizardHost.Field<ListBox>(dlg, "ListBox_TimeZone").SelectedItem.ToString());
                }
            });
        }

        [Fact]
        public void JobPage_FallsBackToTheFirstJob_WhenTheChosenOneIsGone()
        {
            WizardHost.Run(delegate()
            {
                Panel_ChooseJobNumber pane = new Panel_ChooseJobNumber();
                // Two jobs are offered and the second one, MT2, is chosen.
                pane.JobNumbers = new List<JobNumber> { new JobNumber { Number = "MT1", JobCustomer = "Ann" }, new JobNumber { Number = "MT2", JobCustomer = "Bob" } };
                pane.SelectedJob = pane.JobNumbers[1];
                // The new list no longer holds MT2, so the page falls back to its first job, MT3,
                // and the customer label follows it.
                pane.JobNumbers = new List<JobNumber> { new JobNumber { Number = "MT3", JobCustomer = "Cy" } };
                Assert.Equal("MT3", pane.SelectedJob.Number);
                Assert.Equal("Cy", WizardHost.Field<Label>(pane, "label_CustomerName").Text);
            });
        }

        [Fact]
        public void ChoicePage_ReportsEachSelectionOnce()
        {
            WizardHost.Run(delegate()
            {
                Panel_Choice pane = new Panel_Choice();
                List<string> seen = new List<string>();
                // The handler is attached before Choices is set, so the first selection made when
                // the list is filled is seen too.
                pane.OnSelection += delegate(string s) { seen.Add(s); };
                pane.Choices = new List<string> { "A", "B", "C" };
                pane.SelectedChoice = "C";
                // Filling the list reports "A" and choosing "C" reports "C". Each one is reported
                // once, with no repeats.
                Assert.Equal(new[] { "A", "C" }, seen.ToArray());
            });
        }

        /// <summary>
        /// Each row gives the state, the pass count, the expected frame count, the timer interval
        /// in milliseconds and whether the timer runs. Monitoring has 13 frames with no passes and
        /// 17 with two, while Ready has no frames and a stopped timer.
        /// </summary>
        [Theory]
        [InlineData(LEDPanel_AGMState.AGMState.Monitoring, 2, 17, 300, true)]
        [InlineData(LEDPanel_AGMState.AGMState.Monitoring, 0, 13, 300, true)]
        [InlineData(LEDPanel_AGMState.AGMState.Triggering, 0, 2, 125, true)]
        [InlineData(LEDPanel_AGMState.AGMState.Charging, 0, 2, 300, true)]
        [InlineData(LEDPanel_AGMState.AGMState.Ready, 0, 0, 300, false)]
        public void LEDPanel_AnimationFrames(LEDPanel_AGMState.AGMState state, int passes, int frames, int interval, bool running)
        {
            WizardHost.Run(delegate()
            {
                LEDPanel_AGMState panel = new LEDPanel_AGMState();
                panel.PassCount = passes;
                panel.State = state;
                Timer timer = WizardHost.Field<Timer>(panel, "animationTimer");
                Assert.Equal(frames, WizardHost.Field<List<Image>>(panel, "_animationImages").Count);
                Assert.Equal(interval, timer.Interval);
                Assert.Equal(running, timer.Enabled);
                // The state label shows the enum member's name, for example "Monitoring".
                Assert.Equal(state.ToString(), WizardHost.Field<Control>(panel, "Label_State").Text);
            });
        }

        [Fact]
        public void InfoPanel_RebuildsItsTreeOnce_PerAccessLevel()
        {
            WizardHost.Run(delegate()
            {
                // Without authentication the tree has seven top-level nodes.
                Panel_AGMInfo panel = new Panel_AGMInfo(false);
                UltraTree tree = WizardHost.Field<UltraTree>(panel, "tree_Info");
                Assert.Equal(7, tree.Nodes.Count);
                panel.IsAuthenticatedUser = true;
                // Authentication adds three groups (10 nodes), and dropping it brings the count
                // back to 7, so the tree is rebuilt and not appended to.
                Assert.Equal(10, tree.Nodes.Count);
                panel.IsAuthenticatedUser = false;
                Assert.Equal(7, tree.Nodes.Count);
                Assert.Equal(3, tree.Nodes[0].Nodes.Count); // Versions, without Factory ID
            });
        }

        [Fact]
        public void InfoPanel_ShowsTheWakeUpTimeAndGains_WithTheOffsetUnknown()
        {
            WizardHost.Run(delegate()
            {
                AGMInfo agm = new AGMInfo();
                agm.AGMName = "HM-0001";
                agm.WakeUpAlarmSet = true;
                agm.WakeUpTime = new DateTime(2030, 1, 2, 3, 4, 5);
                Panel_AGMInfo panel = new Panel_AGMInfo(true);
                panel.AGM = agm;
                // The time is shown as "MMM dd, yyyy - HH:mm:ss", so this value reads "Jan 02,
                // 2030 - 03:04:05".
                Assert.Equal("Wake Up Time: " + agm.WakeUpTime.ToString("MMM dd, yyyy - HH:mm:ss"), WizardHost.Field<UltraTreeNode>(panel, "_nodeWakeUpAlarmTime").Text);
                // The gain line shows the unit's GeoIntGain as it stands, here the AGMInfo's
                // default.
                Assert.Equal("Geophone (Internal) Gain: " + agm.GeoIntGain, WizardHost.Field<UltraTreeNode>(panel, "_nodeGeoIGain").Text);
            });
        }

        [Fact]
        public void ProgressPane_KeepsOneProgressLinePerAGM()
        {
            WizardHost.Run(delegate()
            {
                Panel_Progress pane = new Panel_Progress();
                ListBox list = WizardHost.Field<ListBox>(pane, "ListBox_Status");
                AGMInfo agm = new AGMInfo();
                agm.AGMName = "HM-0001";

                // The first update with a percentage creates the unit's line.
                pane.UpdateAGMStatusWithPercentage(agm, "Wake Up Time sent", 1.0 / 3.0);
                // A plain status adds a second line for the same unit.
                pane.AddAGMStatus(agm, "Instructing AGM to go to ready state...");
                // The second percentage update rewrites the first line and adds no new one, which
                // is why that line is checked with StartsWith.
                pane.UpdateAGMStatusWithPercentage(agm, "Set to Ready", 2.0 / 3.0);
                // An exception with no unit is listed under "Unknown AGM" with its message.
                pane.AddExceptionToAGM(null, new Exception("no reply"));

                Assert.Equal(3, list.Items.Count);
                Assert.StartsWith("HM-0001: Set to Ready", list.Items[0].ToString());
                Assert.Equal("HM-0001: Instructing AGM to go to ready state...", list.Items[1].ToString());
                Assert.Equal("Unknown AGM: no reply", list.Items[2].ToString());
            });
        }
    }
}
