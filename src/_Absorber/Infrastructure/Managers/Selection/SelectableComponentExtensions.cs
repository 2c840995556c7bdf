/*
 * Lets a selectable component select or deselect itself through the SelectionManager singleton,
 * passing the clear and main-selection flags through unchanged.
 */
using _Absorber.Core.Singleton;

namespace _Absorber.Infrastructure.Managers.Selection
{
    /// <summary>
    /// Helper extensions to make accessing the SelectionManager much easier
    /// </summary>
    public static class SelectableComponentExtensions
    {
        /// <summary>
        /// With the defaults, the manager is asked to clear the existing selection and make this
        /// component the main selection.
        /// </summary>
        public static void SelectComponent(this ISelectableComponent component, bool clearSelection = true, bool setAsMain = true)
        {
            SelectionManager.Instance.SelectItem(component, clearSelection, setAsMain);
        }

        public static void DeselectComponent(this ISelectableComponent component)
        {
            SelectionManager.Instance.DeselectItem(component);
        }
    }
}
