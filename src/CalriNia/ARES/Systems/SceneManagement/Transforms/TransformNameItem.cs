/*
 * Wraps a transform's name as a string item tagged TransformItemId.Name. It overrides Name so that
 * it reads and writes the base Value.
 */
using CalriNia.VeldeLin.Definitions.Transforms;
using System;

namespace CalriNia.ARES.Systems.SceneManagement.Transforms
{
    public class TransformNameItem : StringItem
    {
        [NonSerialized]
		public const TransformItemId ItemType = TransformItemId.Name;

        protected override ValueType Type
        {
            get { return TransformItemId.Name; }
        }

        /// <summary>
        /// Setting Name changes the stored Value itself, so the two never differ.
        /// </summary>
        public override string Name
        {
            get { return Value; }
            set { Value = value; }
        }

        public TransformNameItem(string name) : base(name)
        {
        }
    }
}
