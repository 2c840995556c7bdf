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

        /// <summary>A command tied to an owner: once an owning engine object is destroyed the command no longer executes.</summary>
        public DelegateCommand(Action execute, Func<bool> canExecute, object owner) : this(execute, canExecute)
        {
            Owner = owner;
        }

        public object Owner { get; }

        bool OwnerAlive => !(Owner is UnityEngine.Object unityObject) || unityObject != null;

        public bool CanExecute() => OwnerAlive && (canExecute == null || canExecute());

        public void Execute()
        {
            if (CanExecute()) execute();
        }
    }
}
