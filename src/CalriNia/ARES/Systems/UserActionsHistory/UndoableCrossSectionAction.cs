/*
 * History entry holding the cross-section tool state before and after a change. Equality is
 * whatever CrossSectionToolNetworkData.Equals decides.
 */
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;

namespace CalriNia.ARES.Systems.UserActionsHistory
{
    public class UndoableCrossSectionAction : UndoableUserActionBase<CrossSectionToolNetworkData>
    {
        public UndoableCrossSectionAction(CrossSectionToolNetworkData before, CrossSectionToolNetworkData after, UndoRedoHandler<CrossSectionToolNetworkData> handler, object sender) : base(before, after, handler, sender)
        {
        }

        public override bool BeforeEqualsAfter()
        {
            return Before.Equals(After);
        }

        public override void RemoveInvalidEntries()
        {
            // Nothing to do here
        }
        
        protected override CrossSectionToolNetworkData CopyValue(CrossSectionToolNetworkData value)
        {
            // Each call builds a new instance through the copy constructor, so the stored state is
            // a distinct object from the value passed in.
            return new CrossSectionToolNetworkData(value);
        }
    }
}
