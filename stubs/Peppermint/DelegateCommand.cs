// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.DelegateCommand: an ICommand made of two delegates.
using System;

namespace Peppermint.DataBinding
{
    public class DelegateCommand : ICommand
    {
        readonly Action execute;
        readonly Func<bool> canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public bool CanExecute() => canExecute == null || canExecute();

        public void Execute()
        {
            if (CanExecute()) execute();
        }
    }
}
