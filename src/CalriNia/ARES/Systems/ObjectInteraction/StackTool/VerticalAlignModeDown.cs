/*
 * Down vertical alignment: the model's vertical alignment direction reversed, with the vertical
 * offset AlignmentOffset.y.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    using UnityEngine;

    public class VerticalAlignModeDown : BaseVerticalAlignMode
    {
        public override VerticalStackAlignmentType Mode => VerticalStackAlignmentType.Down;

        public override Vector3 VerticalAlignment => Model.AlignmentDirectionY * -1;

        public override float VerticalAlignmentOffset => Model.AlignmentOffset.y;
    }
}
