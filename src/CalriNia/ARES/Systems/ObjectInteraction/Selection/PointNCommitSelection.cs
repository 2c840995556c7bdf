/*
 * Selects the single object hit by the selection ray within 100 units, or returns an empty set on
 * a miss. The preview is a small sphere at the widget position.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.SelectionService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    public class PointNCommitSelection : BaseSelectionTool
    {
        protected override HashSet<Transform> SpecificGetSelection(SelectionEventArgs selectionEventArgs)
        {
            if (RayCast.RayCast(selectionEventArgs.Ray, 100f,
                    out CalriNia.VeldeLin.Definitions.Raycast.CalriNiaRayCastHit info))
            {
                // At most one transform is returned, because the ray cast reports a single hit.
                return new HashSet<Transform>{info.HitObject};
            }

            return new HashSet<Transform>();
        }

        protected override void SpecificCreateSimplePreview(SelectionEventArgs selectionEventArgs,
            System.EventHandler<SelectionPreviewEventData> previewHandler)
        {
            // The fixed 0.01 scale and identity rotation ignore the widget's own scale and
            // rotation, so the preview marks a point rather than a region.
            previewHandler?.Invoke(this,
                new SelectionPreviewEventData(SelectionPreviewPrimitive.Sphere,
                    selectionEventArgs.WidgetPosition, Quaternion.identity, Vector3.one * 0.01f));
        }

        public PointNCommitSelection(SelectionToolArgs args) : base(args)
        {
        }
    }
}
