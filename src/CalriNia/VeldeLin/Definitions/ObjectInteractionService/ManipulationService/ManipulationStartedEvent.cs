/*
 * Delegate taking the tool instance and the ManipulationEventArgs when a manipulation starts.
 */
using Microsoft.MixedReality.Toolkit.Input;


namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public delegate void ManipulationStartedEvent(IManipulationTool toolInstance, ManipulationEventArgs args);
}
