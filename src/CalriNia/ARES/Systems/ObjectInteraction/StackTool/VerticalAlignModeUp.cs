/*
 * Up vertical alignment: the model's vertical alignment direction as is, with the vertical offset
 * AlignmentOffset.y set by the stacking mode.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    using UnityEngine;

    public class VerticalAlignModeUp : BaseVerticalAlignMode
    {
        public override VerticalStackAlignmentType Mode => VerticalStackAlignmentType.Up;

        public override Vector3 VerticalAlignment => Model.AlignmentDirectionY;

        public override float VerticalAlignmentOffset => Model.AlignmentOffset.y;
    }
}
