/*
 * Holds one manager's commands in the order they were added, which is the order the manager's idle
 * pass updates them. Adding a command stamps it with its manager, and its instance collection
 * needs that before any control can be attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelreRex.Commands
{
    /// <summary>
    /// The commands of one CommandManager, looked up by name.
    /// </summary>
    public class CommandCollection : IEnumerable<Command>
    {
        #region Private Data

        private readonly CommandManager _manager;
        private readonly List<Command> _commands = new List<Command>();

        #endregion

        #region Constructor

        internal CommandCollection(CommandManager manager)
        {
            _manager = manager;
        }

        #endregion

        #region Properties

        public int Count
        {
            get { return _commands.Count; }
        }

        /// <summary>
        /// Null when no command has that exact name.
        /// </summary>
        public Command this[string name]
        {
            // This is a linear search, and when two commands share a name the one added first is
            // returned.
            get { return _commands.Find(delegate(Command c) { return c.Name == name; }); }
        }

        #endregion

        #region Public Methods

        public void Add(Command cmd)
        {
            // Without this, CommandInstances.Add throws InvalidOperationException. A command added
            // to a second manager is pointed at that one but stays listed in the first.
            cmd.Manager = _manager;
            _commands.Add(cmd);
        }

        public IEnumerator<Command> GetEnumerator()
        {
            return _commands.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
