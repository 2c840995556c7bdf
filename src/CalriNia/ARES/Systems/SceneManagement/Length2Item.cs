/*
 * Float child item holding a measurement's second length under MeasurementItemId.Length2; the
 * Length property reads and writes the base Value.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class Length2Item : FloatItem
    {
        [NonSerialized] public const MeasurementItemId ItemType = MeasurementItemId.Length2;

        protected override ValueType Type => MeasurementItemId.Length2;

        public float Length
        {
            get => Value;

            set => Value = value;
        }
        
        public Length2Item(float length) : base(length)
        {
        }
    }
}
