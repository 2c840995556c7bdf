using System;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Commands
{
    /// <summary>
    /// An ICanExecuteCommand that asks a delegate; without one the control may always be used.
    /// </summary>
    public class CanExecuteDelegateCommand : ICanExecuteCommand
    {
        private readonly Func<bool> _canExecute;

        public CanExecuteDelegateCommand(Func<bool> canExecute)
        {
            _canExecute = canExecute;
        }

        public bool CanExecute() => _canExecute == null || _canExecute();
    }
}
