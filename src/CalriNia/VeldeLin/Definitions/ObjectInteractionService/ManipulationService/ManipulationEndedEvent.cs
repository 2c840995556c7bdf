/*
 * Delegate taking the manipulation tool instance when a manipulation ends.
 */
using Microsoft.MixedReality.Toolkit.Input;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public delegate void ManipulationEndedEvent(IManipulationTool toolInstance);
}
