/*
 * Holds a model's mirror axis as a Vector3 under the key ModelSettingsItemId.MirrorAxis, exposed
 * as MirrorAxis over the base value.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelMirrorAxisItem : Vector3Item
    {
        [NonSerialized]
        public new const ModelSettingsItemId ItemType = ModelSettingsItemId.MirrorAxis;

        protected override ValueType Type => ModelSettingsItemId.MirrorAxis;

        public Vector3 MirrorAxis
        {
            get => Value;
            set => Value = value;
        }

        public ModelMirrorAxisItem(Vector3 mirrorAxis) : base(mirrorAxis)
        {
        }
    }
}
