/*
 * Base vertical alignment that reports Center, no direction and zero offset; subclasses read the
 * tool's stacking model through Model.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    using UnityEngine;

    public class BaseVerticalAlignMode
    {
        public StackingTool StackingTool;

        /// <summary>
        /// Throws if StackingTool was never set.
        /// </summary>
        protected StackingModel Model => this.StackingTool.DataModel;

        public virtual VerticalStackAlignmentType Mode => VerticalStackAlignmentType.Center;

        public virtual Vector3 VerticalAlignment => Vector3.zero;

        public virtual float VerticalAlignmentOffset => 0;
    }
}
