/*
 * Boolean item tagged SerializationType. IsStoredByRef reads and writes the base Value, and
 * ItemType repeats the tag as a compile-time constant.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelSerializationModeItem : BoolItem
    {
        [NonSerialized]
        public const ModelItemId ItemType = ModelItemId.SerializationType;

        protected override ValueType Type => ModelItemId.SerializationType;

        public bool IsStoredByRef
        {
            get => Value;
            set => Value = value;
        }

        public ModelSerializationModeItem(bool isStoredByRef) : base(isStoredByRef)
        {
        }
    }
}
