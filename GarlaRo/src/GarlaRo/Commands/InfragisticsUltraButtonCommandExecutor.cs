using System;
using WelreRex.Commands;
using Infragistics.Win.Misc;

namespace GarlaRo.Commands
{
    /// <summary>
    /// Class to manage Infragistics.Win.Misc.UltraButton items and their relationship
    /// with Command objects.
    /// </summary>
    public class InfragisticsUltraButtonCommandExecutor : CommandExecutor
    {
        /// <summary>
        /// Attach object to Event handler when instances added to maintain association.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="cmd"></param>
        public override void InstanceAdded(object item, Command cmd)
        {
            ((UltraButton)item).Click += new System.EventHandler(button_Click);
            // Subscribe before registering with the base class, so the button already raises
            // button_Click when the base records the item-to-command link. The subscription is
            // never removed here, so adding the same button twice runs its command twice per
            // click.
            base.InstanceAdded(item, cmd);
        }

        /// <summary>
        /// Wrap access to disable/enable of labeled item.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="bEnable"></param>
        public override void Enable(object item, bool bEnable)
        {
            ((UltraButton)item).Enabled = bEnable;
        }

        /// <summary>
        /// Wrap access to set visible/invisible of labeled item.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="bVisible"></param>
        public override void Visible(object item, bool bVisible)
        {
            ((UltraButton)item).Visible = bVisible;
        }
        
        /// <summary>
        /// Event handler for UltraButton Click event to execute associated command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Click(Object sender, EventArgs e)
        {
            // The sender is the clicked UltraButton, which InstanceAdded registered. Its command
            // is looked up at click time rather than captured, so one handler serves every button.
            this.GetCommandForInstance(sender).Execute();
        }
    }
}
