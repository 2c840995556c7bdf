/*
 * Wraps a quaternion as a model-settings item tagged Orientation. Orientation reads and writes the
 * base Value, and ItemType repeats the tag as a constant.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelOrientationItem : QuaternionItem
    {
        [NonSerialized]
        public const ModelSettingsItemId ItemType = ModelSettingsItemId.Orientation;

        protected override ValueType Type => ModelSettingsItemId.Orientation;

        public Quaternion Orientation
        {
            get => Value;
            set => Value = value;
        }

        public ModelOrientationItem(Quaternion orientation) : base(orientation)
        {
        }
    }
}
