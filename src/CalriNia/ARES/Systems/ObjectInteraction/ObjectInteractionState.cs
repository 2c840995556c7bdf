/*
 * Base class for the interaction states kept by the state handler. Each state reports its
 * InteractionState, records the state it was entered from, and exposes the handler's models
 * through its own InteractionStateInfo. The ApplyState overloads do nothing by default, so a
 * subclass overrides only the GUI parts and mediators it changes. Which overload runs is chosen by
 * the compile-time type of the argument.
 */
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.QuickAccess;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public class ObjectInteractionState
    {
        public virtual InteractionState State => InteractionState.Uninitialized;
        private readonly InteractionStateInfo _info;

        public InteractionStateInfo Info => _info;
        public InteractionState LastState;

        public bool HasSelection => Info.HasSelection;

        protected ObjectInteractionState(ObjectInteractionStateHandler stateHandler)
        {
            _info = new InteractionStateInfo(stateHandler);
        }

        /// <summary>
        /// Called by the handler just before this state becomes current, with the state being left.
        /// </summary>
        public void UpdateHistory(InteractionState lastState)
        {
            LastState = lastState;
        }
        
        public virtual void ApplyState(SelectionPanelMediator selectionMediator)
        {
        }
        
        public virtual void ApplyState(ManipulationPanelMediator manipulationMediator)
        {
        }
        
        public virtual void ApplyState(ObjectInteractionPanel objectInteractionPanel)
        {
        }
        
        public virtual void ApplyState(SelectionPanel panel)
        {
        }
        
        public virtual void ApplyState(ManipulationPanel panel)
        {
        }
        
        public virtual void ApplyState(QuickAccessMenu quickAccessMenu)
        {
        }
        
        public override string ToString() => State.ToString();
        
        public virtual void ApplyState(ManipulationGuiController controller)
        {
        }

        public virtual void ApplyState(SelectionGuiController controller)
        {
        }
    }
}
