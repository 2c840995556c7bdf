// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.ICommand: an action a view can run when allowed.
namespace Peppermint.DataBinding
{
    public interface ICommand
    {
        bool CanExecute();
        void Execute();
    }
}
