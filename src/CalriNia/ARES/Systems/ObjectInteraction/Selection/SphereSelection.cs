/*
 * Selects the transforms that overlap a sphere centred on the widget, and sends a sphere preview
 * for the same widget to a caller-supplied handler.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.SelectionService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    public class SphereSelection : BaseSelectionTool
    {
        protected override HashSet<Transform> SpecificGetSelection(SelectionEventArgs selectionEventArgs)
        {
            // The radius comes from x alone and y and z are ignored. For example, a scale of
            // (-0.4, 2, 2) gives radius 0.2.
            if (RayCast.OverlapSphere(selectionEventArgs.WidgetPosition,
                    Mathf.Abs(selectionEventArgs.WidgetScale.x)/2f, out Transform[] sphereObjects))
            {
                // The set drops any transform the overlap reports more than once.
                return new HashSet<Transform>(sphereObjects.ToList());
            }

            // Callers get an empty set, not null, when nothing overlaps.
            return new HashSet<Transform>();
        }

        protected override void SpecificCreateSimplePreview(SelectionEventArgs selectionEventArgs,
            System.EventHandler<SelectionPreviewEventData> previewHandler)
        {
            // A null handler means no preview is sent. The preview halves every scale component,
            // so (0.4, 2, 2) previews as (0.2, 1, 1), while the query uses only the x value,
            // giving radius 0.2.
            previewHandler?.Invoke(this,
                new SelectionPreviewEventData(SelectionPreviewPrimitive.Sphere,
                    selectionEventArgs.WidgetPosition, Quaternion.identity, selectionEventArgs.WidgetScale/2f));
        }

        public SphereSelection(SelectionToolArgs args) : base(args)
        {
        }
    }
}
