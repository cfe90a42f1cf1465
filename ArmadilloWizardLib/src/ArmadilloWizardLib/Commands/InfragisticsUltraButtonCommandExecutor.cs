/*
 * Binds Infragistics UltraButton controls to commands: each added button's Click runs the command
 * registered for it, and enable and visibility changes are applied to the button as a Control.
 */
using System;

using WelreRex.Commands;
using Infragistics.Win.Misc;
using System.Windows.Forms;

namespace ArmadilloWizardLib.Commands
{
    public class InfragisticsUltraButtonCommandExecutor : CommandExecutor
    {
        public override void InstanceAdded(object item, Command cmd)
        {
            ((UltraButton)item).Click += new EventHandler(button_Click);
            base.InstanceAdded(item, cmd);
        }

        public override void Enable(object item, bool bEnable)
        {
            ((Control)((UltraButton)item)).Enabled = bEnable;
        }


        public override void Visible(object item, bool bVisible)
        {
            ((Control)((UltraButton)item)).Visible = bVisible;
        }

        private void button_Click(object sender, EventArgs e)
        {
            // Finds the command that InstanceAdded registered for the clicked button.
            Command cmd = GetCommandForInstance(sender);
            cmd.Execute();
        }

    }
}
