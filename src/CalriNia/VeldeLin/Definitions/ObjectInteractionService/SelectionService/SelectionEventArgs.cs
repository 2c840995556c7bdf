/*
 * Pointer event data for selection, extending InteractionPointerEventArgs with the widget involved
 * and its pose. The constructors differ in where that pose comes from: nowhere, the widget's
 * current transform, or explicit values.
 */
using CalriNia.VeldeLin.Definitions.InputService;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public class SelectionEventArgs : InteractionPointerEventArgs
    {
        public BaseSelectionWidget Widget;
        public Vector3 WidgetPosition;
        public Quaternion WidgetRotation;
        public Vector3 WidgetScale;
        
        /// <summary>
        /// Copies only the pointer data. The widget fields keep their struct defaults, so
        /// WidgetRotation is the all-zero quaternion, not identity.
        /// </summary>
        public SelectionEventArgs(InteractionPointerEventArgs interactionPointerEventArgs) : base(interactionPointerEventArgs.Ray, interactionPointerEventArgs.PointerPosition, interactionPointerEventArgs.DeltaPointerPosition, interactionPointerEventArgs.SourceID)
        {
        }
        
        public SelectionEventArgs(BaseSelectionWidget widget, InteractionPointerEventArgs interactionPointerEventArgs) : base(interactionPointerEventArgs.Ray, interactionPointerEventArgs.PointerPosition, interactionPointerEventArgs.DeltaPointerPosition, interactionPointerEventArgs.SourceID)
        {
            // A null or destroyed widget leaves every widget field at its default instead of
            // throwing on the transform access.
            if (!widget)
            {
                return;
            }

            Widget = widget;
            WidgetPosition = widget.transform.position;
            WidgetRotation = widget.transform.rotation;
            // lossyScale is the world-space scale, read once here; later moves of the widget are
            // not reflected.
            WidgetScale = widget.transform.lossyScale;
        }

        public SelectionEventArgs(BaseSelectionWidget widget, Ray ray, Vector3 pointerPosition, Vector3 deltaPointerPosition, uint sourceID) : base(ray, pointerPosition, deltaPointerPosition, sourceID)
        {
            if (!widget)
            {
                return;
            }

            Widget = widget;
            WidgetPosition = widget.transform.position;
            WidgetRotation = widget.transform.rotation;
            WidgetScale = widget.transform.lossyScale;
        }

        public SelectionEventArgs(BaseSelectionWidget widget, Vector3 widgetPosition, Quaternion widgetRotation, Vector3 widgetScale, Ray ray, Vector3 pointerPosition, Vector3 deltaPointerPosition, uint sourceID) : base(ray, pointerPosition, deltaPointerPosition, sourceID)
        {
            // No null check here: the given pose is stored even when widget is null.
            Widget = widget;
            WidgetPosition = widgetPosition;
            WidgetRotation = widgetRotation;
            WidgetScale = widgetScale;
        }
    }
}
