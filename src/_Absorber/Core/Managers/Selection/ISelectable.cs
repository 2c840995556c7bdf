/*
 * Lets the owner of a selection tell an object whether it is now selected.
 */
namespace _Absorber.Core.Managers.Selection
{
    public interface ISelectable
    {
        void SetSelected(bool isSelected);
    }
}
