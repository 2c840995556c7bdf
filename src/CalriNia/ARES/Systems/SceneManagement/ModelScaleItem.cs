/*
 * Stores a model's scale as a two-component vector item tagged Scale. Scale reads and writes the
 * base Value, and ItemType repeats the tag as a constant.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelScaleItem : Vector2Item
    {
        [NonSerialized]
        public const ModelSettingsItemId ItemType = ModelSettingsItemId.Scale;

        protected override ValueType Type => ModelSettingsItemId.Scale;

        public Vector2 Scale
        {
            get => Value;
            set => Value = value;
        }

        public ModelScaleItem(Vector2 scale) : base(scale)
        {
        }
    }
}
