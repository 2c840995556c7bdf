using _Absorber.Core.Managers.Selection;

namespace _Absorber.Infrastructure.Managers.Selection
{
    /// <summary>
    /// A scene component that the SelectionManager can select and deselect (see
    /// SelectableComponentExtensions).
    /// </summary>
    public interface ISelectableComponent : ISelectable
    {
    }
}
