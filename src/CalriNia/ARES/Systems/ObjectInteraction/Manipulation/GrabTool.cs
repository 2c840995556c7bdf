/*
 * Grab manipulation reuses the bounding box tool's start, update and end behaviour unchanged under
 * its own type.
 */
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class GrabTool : BoundingBoxTool
    {
        public GrabTool(BaseManipulationToolConfiguration configuration) : base(configuration)
        {
        }
    }
}
