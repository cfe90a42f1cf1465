/*
 * Tests cover the command framework. Named commands are bound to UI objects through executors,
 * found by type name or through built-in ones. On Application.Idle the manager runs each command's
 * update delegate and pushes Enabled and Visible to its instances, and a click on an instance runs
 * the command's execute delegate. The second test binds one command to a check box and a menu item
 * and checks that setting its state updates both at once.
 */
using System;
using System.Windows.Forms;
using WelreRex.Commands;
using Xunit;

namespace ArmadilloWizard.Tests.WelreRex
{
    public class CommandsTests
    {
        // Drives plain buttons the way the hosts' UltraButton executors drive theirs.
        private class ButtonExecutor : CommandExecutor
        {
            /// <summary>
            /// The click handler looks up the command by sender when the click happens instead of
            /// capturing cmd.
            /// </summary>
            public override void InstanceAdded(object item, Command cmd)
            {
                ((Button)item).Click += delegate(object s, EventArgs e) { GetCommandForInstance(s).Execute(); };
                base.InstanceAdded(item, cmd);
            }
            public override void Enable(object item, bool bEnable) { ((Button)item).Enabled = bEnable; }
            public override void Visible(object item, bool bVisible) { ((Button)item).Visible = bVisible; }
        }

        // CheckBox has no PerformClick; found through its base type's built-in executor.
        private class ClickableCheckBox : CheckBox
        {
            /// <summary>
            /// OnClick is what a real click calls. A CheckBox with AutoCheck, the default, flips
            /// its own Checked state there before raising Click.
            /// </summary>
            public void UserClick() { OnClick(EventArgs.Empty); }
        }

        [Fact]
        public void ManagerDrivesButtonStateOnIdleAndRunsCommandOnClick()
        {
            bool allowed = false;
            int runs = 0;
            using (Button button = new Button())
            using (CommandManager mgr = new CommandManager())
            {
                // The executor is registered under the control's full type name.
                mgr.RegisterCommandExecutor("System.Windows.Forms.Button", new ButtonExecutor());
                // The second delegate is the update handler: it sets Enabled and Visible from the
                // captured flag each time it runs.
                mgr.Commands.Add(new Command("Next", delegate(Command c) { runs++; },
                    delegate(Command c) { c.Enabled = allowed; c.Visible = allowed; }));
                mgr.Commands["Next"].CommandInstances.Add(button);

                // RaiseIdle fires Application.Idle synchronously, so the update runs here without
                // a message loop.
                Application.RaiseIdle(EventArgs.Empty);
                Assert.False(button.Enabled);
                Assert.False(mgr.Commands["Next"].Visible);

                allowed = true;
                Application.RaiseIdle(EventArgs.Empty);
                Assert.True(button.Enabled);
                Assert.True(mgr.Commands["Next"].Visible);

                button.PerformClick();
                Assert.Equal(1, runs);
            }
        }

        [Fact]
        public void ArrayInstancesShareOneCommandThroughBuiltInExecutors()
        {
            bool? checkedWhenRun = null;
            using (ClickableCheckBox box = new ClickableCheckBox())
            using (ToolStripMenuItem item = new ToolStripMenuItem())
            using (CommandManager mgr = new CommandManager())
            {
                mgr.Commands.Add(new Command("SelectAll", delegate(Command c) { checkedWhenRun = c.Checked; }, null));
                Command cmd = mgr.Commands["SelectAll"];
                // Adding an object array registers each element as its own instance, so the count
                // is 2.
                cmd.CommandInstances.Add(new object[] { box, item });
                Assert.Equal(2, cmd.CommandInstances.Count);

                // Setting state on the command updates its instances at once; no Idle is needed.
                cmd.Enabled = false;
                Assert.False(box.Enabled);
                Assert.False(item.Enabled);

                cmd.Enabled = true;
                cmd.Checked = true;
                Assert.True(box.Checked);
                Assert.True(item.Checked);

                // The box toggles itself before Click; the handler still sees the command's own state.
                box.UserClick();
                Assert.False(box.Checked);
                Assert.Equal(true, checkedWhenRun);

                checkedWhenRun = null;
                item.PerformClick();
                Assert.Equal(true, checkedWhenRun);

                // No executor covers Label, so binding one is refused with ArgumentException.
                Assert.Throws<ArgumentException>(() => cmd.CommandInstances.Add(new Label()));
            }
        }
    }
}
