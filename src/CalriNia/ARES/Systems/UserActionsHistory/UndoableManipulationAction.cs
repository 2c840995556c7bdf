/*
 * History entry holding lists of TransformInfo before and after a manipulation. The lists are
 * compared as unordered sets and pruned of entries whose Transform is gone.
 */
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Transforms;

namespace CalriNia.ARES.Systems.UserActionsHistory
{
    public class UndoableManipulationAction : UndoableUserActionBase<List<TransformInfo>>
    {
        public UndoableManipulationAction(List<TransformInfo> before, List<TransformInfo> after,
            UndoRedoHandler<List<TransformInfo>> handler, object sender) : base(before, after, handler, sender)
        {
        }

        public override bool BeforeEqualsAfter()
        {
            // Once the counts match, order and duplicates are ignored. [A,B] against [B,A] is
            // equal, and [A,A,B] against [A,B,B] also passes (counts 3 = 3, sets {A,B}).
            return Before.Count == After.Count && new HashSet<TransformInfo>(Before).SetEquals(new HashSet<TransformInfo>(After));
        }

        public override void RemoveInvalidEntries()
        {
            Before.RemoveAll(item => !item.Transform);
            After.RemoveAll(item => !item.Transform);

            // The entry stays valid only if something still differs and pruning emptied neither
            // list.
            IsValid = !BeforeEqualsAfter() && Before.Count != 0 && After.Count != 0;
        }

        protected override List<TransformInfo> CopyValue(List<TransformInfo> value)
        {
            return new List<TransformInfo>(value);
        }
    }
}
