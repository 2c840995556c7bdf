/*
 * Float child item holding a measurement's main length under MeasurementItemId.Length; the Length
 * property reads and writes the base Value.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class LengthItem : FloatItem
    {
        [NonSerialized] public const MeasurementItemId ItemType = MeasurementItemId.Length;

        protected override ValueType Type => MeasurementItemId.Length;

        public float Length
        {
            get => Value;

            set => Value = value;
        }
        
        public LengthItem(float length) : base(length)
        {
        }
    }
}
