/*
 * Holds a model's active state as a bool under the key ModelItemId.ActiveState, exposed as
 * IsActive over the base value.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelActivationItem : BoolItem
    {
        [NonSerialized]
        public new const ModelItemId ItemType = ModelItemId.ActiveState;

        protected override ValueType Type => ModelItemId.ActiveState;

        public bool IsActive
        {
            get => Value;
            set => Value = value;
        }

        public ModelActivationItem(bool isActive) : base(isActive)
        {
        }
    }
}
