using System;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion {
    /// <summary>
    /// Contains all information necessary to get a similar effect to before equals after.
    /// Meaning: This action can get executed and undone with same result.
    /// </summary>
    public class UndoableExplosionAction : UndoableUserActionBase<UndoableExplosionActionContainer> {
        public UndoableExplosionAction(UndoableExplosionActionContainer before, UndoableExplosionActionContainer after, UndoRedoHandler<UndoableExplosionActionContainer> handler, object sender) : base(before, after, handler, sender) {
        }
        
        /// <summary>
        /// Equal when the parameters match and the affected sets enumerate the same elements in the
        /// same order.
        /// </summary>
        public override bool BeforeEqualsAfter() {
	        return Before.Equals(After);
        }
        
        /// <summary>
        /// Dropping destroyed parts can make before and after identical; the action is then marked
        /// invalid.
        /// </summary>
        public override void RemoveInvalidEntries() {
	        Before.RemoveInvalidEntries();
	        After.RemoveInvalidEntries();
	        IsValid = !BeforeEqualsAfter();
        }

        /// <summary>
        /// Copies the sets and parameter values; the ExplosionInformation and tree elements are
        /// shared, not cloned.
        /// </summary>
        protected override UndoableExplosionActionContainer CopyValue(UndoableExplosionActionContainer value) {
	        return new UndoableExplosionActionContainer(value);
        }
    }
}
