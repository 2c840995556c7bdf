/*
 * Wraps an integer index as a transform item tagged TransformItemId.Index, with Index reading and
 * writing the base Value.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement.Transforms
{
    public class TransformIndexItem : IntItem
    {
        [NonSerialized]
        public const TransformItemId ItemType = TransformItemId.Index;

        protected override ValueType Type
        {
            // Matches ItemType, so the static tag and the instance Type agree.
            get { return TransformItemId.Index; }
        }

        public int Index
        {
            get { return Value; }
            set { Value = value; }
        }

        public TransformIndexItem(int index) : base(index)
        {
        }
    }
}
