/*
 * Pairs a selection tool configuration with the ray cast the tool should use; both fields are
 * public and mutable.
 */
using CalriNia.VeldeLin.Definitions.Raycast;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public struct SelectionToolArgs
    {
        public BaseSelectionToolConfiguration ToolConfiguration;
        public ICalriNiaRayCast RayCast;

        public SelectionToolArgs(BaseSelectionToolConfiguration toolConfiguration, ICalriNiaRayCast rayCast)
        {
            ToolConfiguration = toolConfiguration;
            RayCast = rayCast;
        }
    }
}
