/*
 * Provides the two stock executors, for CheckBox and ToolStripMenuItem, that every CommandManager
 * registers in its constructor. Each hooks the control's Click to its command, then maps Enable,
 * Visible and Check straight onto the control's own properties. The casts throw if a control of
 * any other type reaches them.
 */
using System;
using System.Windows.Forms;

namespace WelreRex.Commands
{
    /// <summary>
    /// Built into every CommandManager: a click on the check box runs its command.
    /// </summary>
    public class CheckBoxCommandExecutor : CommandExecutor
    {
        /// <summary>
        /// One executor serves every check box, so _Click finds the right command through the
        /// sender, using the map that the base call fills.
        /// </summary>
        public override void InstanceAdded(object item, Command cmd)
        {
            ((CheckBox)item).Click += new EventHandler(_Click);
            base.InstanceAdded(item, cmd);
        }

        public override void Enable(object item, bool bEnable)
        {
            ((CheckBox)item).Enabled = bEnable;
        }

        public override void Visible(object item, bool bVisible)
        {
            ((CheckBox)item).Visible = bVisible;
        }

        public override void Check(object item, bool bCheck)
        {
            ((CheckBox)item).Checked = bCheck;
        }

        private void _Click(object sender, EventArgs e)
        {
            // Click fires after the check box has already toggled itself, so the command sees the
            // control's new state and not its own Checked.
            GetCommandForInstance(sender).Execute();
        }
    }

    /// <summary>
    /// Built into every CommandManager: a click on the menu item runs its command.
    /// </summary>
    public class ToolStripMenuItemCommandExecutor : CommandExecutor
    {
        public override void InstanceAdded(object item, Command cmd)
        {
            ((ToolStripMenuItem)item).Click += new EventHandler(_Click);
            base.InstanceAdded(item, cmd);
        }

        public override void Enable(object item, bool bEnable)
        {
            ((ToolStripMenuItem)item).Enabled = bEnable;
        }

        public override void Visible(object item, bool bVisible)
        {
            ((ToolStripMenuItem)item).Visible = bVisible;
        }

        public override void Check(object item, bool bCheck)
        {
            ((ToolStripMenuItem)item).Checked = bCheck;
        }

        private void _Click(object sender, EventArgs e)
        {
            GetCommandForInstance(sender).Execute();
        }
    }
}
