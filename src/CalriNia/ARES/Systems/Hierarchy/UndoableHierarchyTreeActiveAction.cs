/*
 * Undo/redo action for hierarchy active-state changes; it passes before and after
 * UndoRedoActiveChangeContainer values, a handler and a sender to the base class.
 */
namespace CalriNia.ARES.Systems.Hierarchy
{
    using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;

    public class UndoableHierarchyTreeActiveAction : UndoableUserActionBase<UndoRedoActiveChangeContainer>
    {
        public UndoableHierarchyTreeActiveAction(UndoRedoActiveChangeContainer before, UndoRedoActiveChangeContainer after, UndoRedoHandler<UndoRedoActiveChangeContainer> handler, object sender) : base(before, after, handler, sender)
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

        protected override UndoRedoActiveChangeContainer CopyValue(UndoRedoActiveChangeContainer value)
        {
            // Copies go through the copy constructor, giving new sets holding the same elements.
            return new UndoRedoActiveChangeContainer(value);
        }
    }
}
