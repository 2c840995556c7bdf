/*
 * Gives a state object read access to the interaction state handler and to its selection and
 * manipulation models. Each property reads through the handler on every access, so the values
 * follow the handler's current models rather than a snapshot.
 */
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public class InteractionStateInfo
    {
        private readonly ObjectInteractionStateHandler _stateHandler;

        public InteractionStateInfo(ObjectInteractionStateHandler stateHandler)
        {
            _stateHandler = stateHandler;
        }

        public SelectionModel SelectionModel => _stateHandler.SelectionModel;
        public ManipulationModel ManipulationModel => _stateHandler.ManipulationModel;

        public ObjectInteractionStateHandler StateHandler => _stateHandler;

        public bool HasSelection => SelectionModel.HasSelection;
    }
}
