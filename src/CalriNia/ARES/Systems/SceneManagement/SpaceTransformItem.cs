/*
 * Transform item tagged with the space TransformInfo id. It can be built from stored TransformInfo
 * or from a live Transform, both passed to the base, and Transform reads and writes Value.
 */
using System;
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SpaceTransformItem : TransformInfoItem
    {
        [NonSerialized]
        public const AresSpaceItemId ItemType = AresSpaceItemId.TransformInfo;

        protected override ValueType Type => AresSpaceItemId.TransformInfo;

        public TransformInfo Transform
        {
            get => Value;
            set => Value = value;
        }

        public SpaceTransformItem(TransformInfo root) : base(root)
        {
        }

        public SpaceTransformItem(Transform root) : base(root)
        {
        }
    }
}
