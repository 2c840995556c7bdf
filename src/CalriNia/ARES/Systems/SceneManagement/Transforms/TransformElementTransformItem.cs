/*
 * Wraps a TransformInfo as a transform item tagged TransformItemId.TransformInfo, with Transform
 * reading and writing the base Value.
 */
using CalriNia.VeldeLin.Definitions.Transforms;
using System;

namespace CalriNia.ARES.Systems.SceneManagement.Transforms
{
    public class TransformElementTransformItem : TransformInfoItem
    {
        [NonSerialized]
        public const TransformItemId ItemType = TransformItemId.TransformInfo;

        protected override ValueType Type
        {
            // Returns the same enum value as the ItemType constant, boxed as a ValueType.
            get { return TransformItemId.TransformInfo; }
        }

        public TransformInfo Transform
        {
            get { return Value; }
            set { Value = value; }
        }

        public TransformElementTransformItem(TransformInfo root) : base(root)
        {
        }
    }
}
