/*
 * Center vertical alignment with no direction and zero offset; these are the base class values,
 * declared explicitly here.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    using UnityEngine;

    public class VerticalAlignModeCenter : BaseVerticalAlignMode
    {
        public override VerticalStackAlignmentType Mode => VerticalStackAlignmentType.Center;

        public override Vector3 VerticalAlignment => Vector3.zero;

        public override float VerticalAlignmentOffset => 0;
    }
}
