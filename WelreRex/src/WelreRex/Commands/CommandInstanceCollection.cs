using System;
using System.Collections;
using System.Collections.Generic;

namespace WelreRex.Commands
{
    /// <summary>
    /// The controls that invoke one command, each with the executor its manager chose for it.
    /// </summary>
    public class CommandInstanceCollection : IEnumerable<object>
    {
        #region Private Data

        private readonly Command _command;
        private readonly List<object> _items = new List<object>();
        private readonly List<CommandExecutor> _executors = new List<CommandExecutor>();

        #endregion

        #region Constructor

        internal CommandInstanceCollection(Command command)
        {
            _command = command;
        }

        #endregion

        #region Properties

        public int Count
        {
            get { return _items.Count; }
        }

        public object this[int index]
        {
            get { return _items[index]; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The command must already be in a manager's Commands, which supplies the executor for the
        /// item's type.
        /// </summary>
        public void Add(object item)
        {
            if (_command.Manager == null)
                throw new InvalidOperationException("Command '" + _command.Name + "' must be added to a CommandManager before its instances.");

            CommandExecutor executor = _command.Manager.GetCommandExecutor(item);
            _items.Add(item);
            _executors.Add(executor);
            executor.InstanceAdded(item, _command);
        }

        /// <summary>
        /// Each element becomes a separate instance of the command.
        /// </summary>
        public void Add(object[] items)
        {
            foreach (object item in items)
                Add(item);
        }

        public IEnumerator<object> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Internal Methods

        internal CommandExecutor GetExecutor(int index)
        {
            return _executors[index];
        }

        #endregion
    }
}
