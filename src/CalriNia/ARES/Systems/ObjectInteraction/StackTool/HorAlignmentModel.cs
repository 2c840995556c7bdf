using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    //Horizontal Alignment Mode Center
    public class HorAlignmentModeCenter : BaseHorAlignmentMode
    {
        //Mode type
        public override HorizontalAlignmentType Mode => HorizontalAlignmentType.Center;

        //Alignment value
        public override Vector3 HorizontalAlignment => Vector3.zero;

        //Offset value
        public override float HorizontalAlignmentOffset => 0f;
    }

    //Horizontal Alignment Mode Left
    public class HorAlignmentModeLeft : BaseHorAlignmentMode
    {
        //Mode type
        public override HorizontalAlignmentType Mode => HorizontalAlignmentType.Left;

        //Horizontal alignment value
        public override Vector3 HorizontalAlignment => Model.AlignmentDirectionX * -1;

        //Horizontal alignment offset
        public override float HorizontalAlignmentOffset => Model.AlignmentOffset.x;
    }

    //Horizontal Alignment Mode Right
    public class HorAlignmentModeRight : BaseHorAlignmentMode
    {
        //Mode type
        public override HorizontalAlignmentType Mode => HorizontalAlignmentType.Right;

        //Horizontal alignment value
        public override Vector3 HorizontalAlignment => Model.AlignmentDirectionX;

        //Horizontal alignment offset
        public override float HorizontalAlignmentOffset => Model.AlignmentOffset.x;
    }
}
