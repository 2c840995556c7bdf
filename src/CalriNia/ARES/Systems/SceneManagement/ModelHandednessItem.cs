/*
 * Holds whether a model is left-handed as a bool under the key ModelSettingsItemId.LeftHanded,
 * exposed as IsLefthanded over the base value.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelHandednessItem : BoolItem
    {
        [NonSerialized]
        public new const ModelSettingsItemId ItemType = ModelSettingsItemId.LeftHanded;

        protected override ValueType Type => ModelSettingsItemId.LeftHanded;

        public bool IsLefthanded
        {
            get => Value;
            set => Value = value;
        }

        public ModelHandednessItem(bool isLefthanded) : base(isLefthanded)
        {
        }
    }
}
