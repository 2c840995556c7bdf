/*
 * Selects every transform that RayCast.OverlapBox reports inside an oriented box built from the
 * selection widget's position, rotation and scale, and previews that box as a cube. An empty set
 * comes back when nothing overlaps.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.SelectionService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    public class BoxSelection : BaseSelectionTool
    {
        protected override HashSet<Transform> SpecificGetSelection(SelectionEventArgs selectionEventArgs)
        {
            Vector3 widgetScale = selectionEventArgs.WidgetScale;
            
            // GetScale returns the full size, setting the AABB requires the halfExtends
            widgetScale.x = Mathf.Abs(widgetScale.x);
            widgetScale.y = Mathf.Abs(widgetScale.y);
            widgetScale.z = Mathf.Abs(widgetScale.z);
            
            // Example: a widget scale of (-2, 1, 4) becomes (2, 1, 4) after the Abs calls, so the
            // query uses half extents of (1, 0.5, 2).
            if (RayCast.OverlapBox(selectionEventArgs.WidgetPosition,
                    widgetScale / 2f, selectionEventArgs.WidgetRotation,out Transform[] objectsInside))
            {
                return new HashSet<Transform>(objectsInside);
            }

            return new HashSet<Transform>();
        }

        protected override void SpecificCreateSimplePreview(SelectionEventArgs selectionEventArgs,
            System.EventHandler<SelectionPreviewEventData> previewHandler)
        {
            // The preview halves the raw widget scale without Abs, so a negative component stays
            // negative here. The null-conditional call means a missing handler simply skips the
            // preview.
            previewHandler?.Invoke(this,
                new SelectionPreviewEventData(SelectionPreviewPrimitive.Cube,
                    selectionEventArgs.WidgetPosition,
                    selectionEventArgs.WidgetRotation,
                    selectionEventArgs.WidgetScale/2f));
        }

        public BoxSelection(SelectionToolArgs args) : base(args)
        {
        }
    }
}
