/*
 * A selection widget controller, initialized from a parameter object and destroyed explicitly.
 */
namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public interface ISelectionWidgetController
    {
        void Initialize(SelectionWidgetControllerParameters parameters);
        void DestroyWidgetController();
    }
}
