/*
 * Mirrors an element's active-state property onto the scene by switching the referenced model
 * node's GameObject on or off. It never takes part in selection previews.
 */
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    public class ActiveVisualizationMode : CalriNiaBaseVisualizationMode
    {
        public override bool SupportSelectionPreview
        {
            get { return false; }
        }

        protected override ICalriNiaVisualizationMode This
        {
            get { return this; }
        }

        public ActiveVisualizationMode(int priority, VisualizationModeProfile profile, ObjectVisualizer visualizer) : base(priority, profile, visualizer)
        {

        }

        public override void ApplyVisualizationMode(IHierarchyElementProperty property)
        {
            // Any other property type is ignored, so this mode reacts only to active-state values.
            if (property is not ElementActiveProperty activeProperty)
            {
                return;
            }

            // Deactivating the model node also hides all of its children, because Unity treats a
            // child as inactive while its parent is inactive.
            activeProperty.Reference.ModelNode.gameObject.SetActive(activeProperty.Value);
        }
    }
}
