using System;
using System.Collections.Generic;

namespace WelreRex.Commands
{
    /// <summary>
    /// Drives one kind of control for the commands: hooks its click to Command.Execute and applies
    /// Enabled, Visible and Checked to it. Registered with a CommandManager under the control's full
    /// type name.
    /// </summary>
    public abstract class CommandExecutor
    {
        #region Private Data

        private readonly Dictionary<object, Command> _commandsByInstance = new Dictionary<object, Command>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Records which command the instance belongs to. Overrides hook the instance's click and
        /// then call this base method.
        /// </summary>
        public virtual void InstanceAdded(object item, Command cmd)
        {
            _commandsByInstance[item] = cmd;
        }

        public abstract void Enable(object item, bool bEnable);

        public abstract void Visible(object item, bool bVisible);

        /// <summary>
        /// Controls without a checked state ignore it.
        /// </summary>
        public virtual void Check(object item, bool bCheck)
        {
        }

        #endregion

        #region Protected Methods

        protected Command GetCommandForInstance(object item)
        {
            return _commandsByInstance[item];
        }

        #endregion
    }
}
