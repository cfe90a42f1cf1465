using System;

namespace WelreRex.Commands
{
    /// <summary>
    /// A named action shared by any number of controls (its instances). The update handler sets
    /// Enabled, Visible and Checked; each setter pushes the value to every instance.
    /// </summary>
    public class Command
    {
        #region Delegates

        public delegate void ExecuteHandler(Command cmd);
        public delegate void UpdateHandler(Command cmd);

        #endregion

        #region Private Data

        private readonly string _name;
        private readonly ExecuteHandler _execute;
        private readonly UpdateHandler _update;
        private readonly CommandInstanceCollection _instances;
        private bool _enabled = true;
        private bool _visible = true;
        private bool _checked = false;

        #endregion

        #region Constructor

        public Command(string name, ExecuteHandler execute, UpdateHandler update)
        {
            _name = name;
            _execute = execute;
            _update = update;
            _instances = new CommandInstanceCollection(this);
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Set when the command is added to a manager's Commands; instances can only be added after
        /// that, because the manager picks their executors.
        /// </summary>
        public CommandManager Manager { get; internal set; }

        public CommandInstanceCollection CommandInstances
        {
            get { return _instances; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                for (int i = 0; i < _instances.Count; i++)
                    _instances.GetExecutor(i).Enable(_instances[i], value);
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                for (int i = 0; i < _instances.Count; i++)
                    _instances.GetExecutor(i).Visible(_instances[i], value);
            }
        }

        /// <summary>
        /// The command's own state, not the control's: a check box has already toggled itself when
        /// its click runs the command.
        /// </summary>
        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                for (int i = 0; i < _instances.Count; i++)
                    _instances.GetExecutor(i).Check(_instances[i], value);
            }
        }

        #endregion

        #region Public Methods

        public void Execute()
        {
            if (_execute != null)
                _execute(this);
        }

        /// <summary>
        /// Runs the update handler; the manager calls this when the application goes idle.
        /// </summary>
        public void Update()
        {
            if (_update != null)
                _update(this);
        }

        #endregion
    }
}
