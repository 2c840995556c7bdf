/*
 * Creates the pointer selection widget as a child of this controller and wires the widget's
 * preview, apply and clear callbacks to the controller's own events. It then reports the new
 * widget's GameObject through GuiInitialized.
 */
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    /// <summary>
    /// Controller for pointer selection widgets
    /// </summary>
    public class PointerSelectionWidgetController : BaseSelectionWidgetController
    {
        [SerializeField, Tooltip("Widget Prefab to spawn")]
        private PointerSelectionWidget _prefab = default;

        /// <inheritdoc />
        public override void Initialize(SelectionWidgetControllerParameters parameters)
        {
            base.Initialize(parameters);

            ActiveWidget = Instantiate(_prefab, transform);

            ActiveWidget.Initialize(InputHandlers,
                                    UpdatePreview,
                                    ApplySelection,
                                    ClearPreview);

            ActiveWidget.name = _prefab.name + "_ACTIVE";

            GuiInitialized?.Invoke(ActiveWidget.gameObject);
        }

        private void UpdatePreview(BaseSelectionWidget     sender,
                                   SelectionEventArgs     args)
        {
            PreviewUpdated?.Invoke(sender,args);
        }

        private void ClearPreview(BaseSelectionWidget sender)
        {
            // The controller itself is reported as the sender here, not the widget that asked for
            // the clear.
            PreviewCleared?.Invoke(this);
        }

        private void ApplySelection(BaseSelectionWidget     sender,
                                    SelectionEventArgs      args)
        {
            // Both pending previews are cleared before listeners receive the applied selection.
            PreviewCleared?.Invoke(this);
            SimplePreviewCleared?.Invoke(this);
            SelectionApplied?.Invoke(sender, args);
        }
    }
}
