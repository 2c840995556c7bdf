namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Commands
{
    /// <summary>
    /// A bindable check whether a control may be used now; a toggle binder switches its toggle's
    /// interactable state by it.
    /// </summary>
    public interface ICanExecuteCommand
    {
        bool CanExecute();
    }
}
