/*
 * Undo/redo action for realignment; it passes before and after UndoRedoRealignChangeContainer
 * snapshots, a handler and a sender to the base class.
 */
namespace CalriNia.ARES.Systems.Hierarchy
{
    using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;

    public class UndoableRealignAction : UndoableUserActionBase<UndoRedoRealignChangeContainer>
    {
        public UndoableRealignAction(UndoRedoRealignChangeContainer before, UndoRedoRealignChangeContainer after, UndoRedoHandler<UndoRedoRealignChangeContainer> handler, object sender) : base(before, after, handler, sender)
        {
        }

        public override bool BeforeEqualsAfter()
        {
            return Before.Equals(After);
        }

        public override void RemoveInvalidEntries()
        {
            return;
        }

        protected override UndoRedoRealignChangeContainer CopyValue(UndoRedoRealignChangeContainer value)
        {
            // The copy constructor reuses the source's Roots list, so both containers refer to the
            // same root snapshots.
            return new UndoRedoRealignChangeContainer(value);
        }
    }
}
