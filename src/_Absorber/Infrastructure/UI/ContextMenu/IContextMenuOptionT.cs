namespace _Absorber.Infrastructure.UI.ContextMenu
{
    /// <summary>
    /// A context menu entry that acts on a context of type T, set before the menu opens.
    /// </summary>
    public interface IContextMenuOption<in T> : IContextMenuOption
    {
        void SetContext(T context);
    }
}
