// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.DelegateCommand<T>: a command with a parameter.
using System;

namespace Peppermint.DataBinding
{
    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> execute;
        readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public T Parameter { get; set; }

        public bool CanExecute() => canExecute == null || canExecute(Parameter);

        public void Execute()
        {
            if (CanExecute()) execute(Parameter);
        }

        public bool CanExecute(T parameter) => canExecute == null || canExecute(parameter);

        public void Execute(T parameter)
        {
            if (CanExecute(parameter)) execute(parameter);
        }
    }
}
