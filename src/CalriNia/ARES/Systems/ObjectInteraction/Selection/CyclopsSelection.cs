using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.SelectionService;
using UnityEngine;
using UnityEngine.Rendering;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    public class CyclopsSelection : BaseSelectionTool
    {
        /*
         * The cyclops projects a square down the z direction along the given Ray, this square will fetch all the
         * objects that its direction of view encounters.
         */

        protected override HashSet<Transform> SpecificGetSelection(SelectionEventArgs selectionEventArgs)
        {
            Vector3 widgetScale = selectionEventArgs.WidgetScale;
            
            // GetScale returns the full size, setting the AABB requires the halfExtends
            widgetScale.x = Mathf.Abs(widgetScale.x);
            widgetScale.y = Mathf.Abs(widgetScale.y);
            // The depth is fixed, so the box reaches 50 units in front of and behind the widget
            // along its local z, whatever the widget depth is.
            widgetScale.z = 100f;
            
            if (RayCast.OverlapBox(selectionEventArgs.WidgetPosition,
                    widgetScale / 2f, selectionEventArgs.WidgetRotation, out Transform[] objectsInside))
            {
                // The set removes duplicates when the overlap reports a transform more than once.
                return new HashSet<Transform>(objectsInside.ToList());
            }

            return new HashSet<Transform>();
        }

        protected override void SpecificCreateSimplePreview(SelectionEventArgs selectionEventArgs,
            System.EventHandler<SelectionPreviewEventData> previewHandler)
        {
            // previewHandler must be non-null here because it is invoked without a check. The
            // preview uses the full widget scale, not the 100 unit query depth.
            previewHandler.Invoke(this,
                new SelectionPreviewEventData(SelectionPreviewPrimitive.Cube,
                    selectionEventArgs.WidgetPosition, selectionEventArgs.WidgetRotation, selectionEventArgs.WidgetScale));
        }

        public CyclopsSelection(SelectionToolArgs args) : base(args)
        {
        }
    }
}
