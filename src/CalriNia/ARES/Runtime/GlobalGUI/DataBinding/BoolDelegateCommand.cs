using System;
using Peppermint.DataBinding;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding
{
    /// <summary>
    /// Command that only contains information regarding whether it is
    /// currently active which is represented by a bool variable.
    /// This should only be used in a single usage situation where a single command is used
    /// as a placeholder to store a bool in a data context
    /// </summary>
    public class BoolDelegateCommand: ICommand {
        /// <summary>
        /// The bool passed to the action is the only state this command carries.
        /// </summary>
        private readonly Action<bool>      _execute;
        private readonly Func<bool>        _canExecute;

        public BoolDelegateCommand(Action<bool> execute, Func<bool> canExecute = null) {
            this._execute = execute ?? throw new ArgumentNullException(nameof (execute));
            this._canExecute = canExecute;
        }

        public bool CanExecute() {
            return this._canExecute == null || this._canExecute();
        }

        /// <summary>
        /// A plain Execute always passes true.
        /// </summary>
        public void Execute() {
            ExecuteBool();
        }

        /// <summary>
        /// Does not check CanExecute before running the action.
        /// </summary>
        public void ExecuteBool(bool isEnabled = true) {
            this._execute(isEnabled);
        }
    }

}
