/*
 * An undo entry holding before and after transform snapshot lists for a drop-to-floor. The base
 * class passes them to the handler given at construction.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class UndoableDropToFloorAction : UndoableUserActionBase<List<TransformInfo>>
    {
        public UndoableDropToFloorAction(List<TransformInfo> before, List<TransformInfo> after, UndoRedoHandler<List<TransformInfo>> handler, object sender) : base(before, after, handler, sender)
        {
        }

        public override bool BeforeEqualsAfter()
        {
            // Checks counts first, then set equality. The set comparison ignores order and relies
            // on TransformInfo's own equality.
            return Before.Count == After.Count && new HashSet<TransformInfo>(Before).SetEquals(new HashSet<TransformInfo>(After));
        }

        public override void RemoveInvalidEntries()
        {
            Before.RemoveAll(item => !item.Transform);
            After.RemoveAll(item => !item.Transform);

            // Entries whose Transform was destroyed are dropped. The action stays valid only if
            // both lists still have entries and the two states differ.
            IsValid = !BeforeEqualsAfter() && Before.Count != 0 && After.Count != 0;
        }

        protected override List<TransformInfo> CopyValue(List<TransformInfo> value)
        {
            return new List<TransformInfo>(value);
        }
    }
}
