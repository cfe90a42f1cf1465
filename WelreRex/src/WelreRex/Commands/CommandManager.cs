using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using WelreRex.Logging;

namespace WelreRex.Commands
{
    /// <summary>
    /// Binds named commands to the controls that invoke them. Whenever the application goes idle
    /// every command's update handler runs, and the Enabled, Visible and Checked values it sets are
    /// pushed to the command's instances through the executor registered for each instance's type.
    /// </summary>
    /// <remarks>Executors for CheckBox and ToolStripMenuItem are built in; any other control type
    /// needs RegisterCommandExecutor with its full type name.</remarks>
    public class CommandManager : Component
    {
        #region Private Data

        private readonly Dictionary<string, CommandExecutor> _executors = new Dictionary<string, CommandExecutor>();
        private readonly CommandCollection _commands;

        #endregion

        #region Constructor

        public CommandManager()
        {
            _commands = new CommandCollection(this);
            RegisterCommandExecutor(typeof(CheckBox).FullName, new CheckBoxCommandExecutor());
            RegisterCommandExecutor(typeof(ToolStripMenuItem).FullName, new ToolStripMenuItemCommandExecutor());
            Application.Idle += new EventHandler(_OnIdle);
        }

        #endregion

        #region Properties

        public CommandCollection Commands
        {
            get { return _commands; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Instances added later whose type (or a base type) has this full name are driven by the
        /// executor. A second registration for the same name replaces the first.
        /// </summary>
        public void RegisterCommandExecutor(string typeFullName, CommandExecutor executor)
        {
            _executors[typeFullName] = executor;
        }

        #endregion

        #region Internal Methods

        internal CommandExecutor GetCommandExecutor(object item)
        {
            CommandExecutor executor;
            for (Type t = item.GetType(); t != null; t = t.BaseType)
            {
                if (_executors.TryGetValue(t.FullName, out executor))
                    return executor;
            }

            throw new ArgumentException("No command executor is registered for " + item.GetType().FullName);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Commands whose instances are all disposed are skipped. Once every instance is disposed
        /// the manager stops listening, so it no longer keeps its closed form alive.
        /// </summary>
        private void _OnIdle(object sender, EventArgs e)
        {
            bool anyInstance = false;
            bool anyLive = false;

            foreach (Command cmd in _commands)
            {
                bool live = cmd.CommandInstances.Count == 0;
                foreach (object item in cmd.CommandInstances)
                {
                    anyInstance = true;
                    if (!_IsDisposed(item))
                        live = true;
                }

                if (!live)
                    continue;

                anyLive = true;
                try
                {
                    cmd.Update();
                }
                catch (Exception ex)
                {
                    ApplicationLogger.Instance.Log("Command update [" + cmd.Name + "]", ex);
                }
            }

            if (anyInstance && !anyLive)
                Application.Idle -= new EventHandler(_OnIdle);
        }

        private static bool _IsDisposed(object item)
        {
            if (item is Control)
                return ((Control)item).IsDisposed;
            if (item is ToolStripItem)
                return ((ToolStripItem)item).IsDisposed;
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Application.Idle -= new EventHandler(_OnIdle);
            base.Dispose(disposing);
        }

        #endregion
    }
}
