using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    //Base class horizontal alignment mode
    public class BaseHorAlignmentMode
    {
        /// <summary>
        /// Must be set before Model is read. The left and right modes read it; the centre mode
        /// never does.
        /// </summary>
        public StackingTool StackingTool;
        //data model reference
        protected StackingModel Model => StackingTool.DataModel;

        //Mode type
        public virtual HorizontalAlignmentType Mode => HorizontalAlignmentType.Center;

        //Virtual for the horizontal alignment vector
        public virtual Vector3 HorizontalAlignment => Vector3.zero;
        //Virtual for the horizontal alignment offset value
        public virtual float HorizontalAlignmentOffset => 0f;
    }
}
