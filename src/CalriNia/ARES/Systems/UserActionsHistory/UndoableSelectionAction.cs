using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using System.Collections.Generic;
using CalriNia.Services.HierarchyService;

namespace CalriNia.ARES.Systems.UserActionsHistory
{
    /// <summary>
    /// 	This action stores the undo and redo states of the selection. It helps to undo selection actions.
    /// </summary>
    public class UndoableSelectionAction : UndoableUserActionBase<HashSet<HierarchyTreeElement>>
    {
        public UndoableSelectionAction(HashSet<HierarchyTreeElement> before, HashSet<HierarchyTreeElement> after, UndoRedoHandler<HashSet<HierarchyTreeElement>> handler, object sender) : base(before, after, handler, sender)
        {
        }

        /// <summary>
        /// A null set on only one side makes the two states differ.
        /// </summary>
        public override bool BeforeEqualsAfter()
        {
            // Need to check for nulls, since HashSet does not accept nulls.
            if (Before is null && After is not null)
                return false;
            if (After is null && Before is not null)
                return false;
            
            return Before.Count == After.Count &&
                   Before.SetEquals(After);
        }

        public override void RemoveInvalidEntries()
        {
            // Drops elements whose model node was destroyed. Example: before {A, B}, after {A, B,
            // C}, and C is destroyed. Both become {A, B} and the action becomes invalid.
            Before.RemoveWhere(item => !item.ModelNode);
            After.RemoveWhere(item => !item.ModelNode);
            
            IsValid = !BeforeEqualsAfter();
        }

        protected override HashSet<HierarchyTreeElement> CopyValue(HashSet<HierarchyTreeElement> value)
        {
            // Shallow copy: a new set that holds the same elements.
            return new HashSet<HierarchyTreeElement>(value);
        }
    }
}
