/*
 * Holds a measurement's display name as a string under MeasurementItemId.Name; the Name override
 * reads and writes the stored value.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class MeasurementNameItem : StringItem
    {
        [NonSerialized]
        public new const MeasurementItemId ItemType = MeasurementItemId.Name;

        protected override ValueType Type => MeasurementItemId.Name;

        public override string Name
        {
            get => ItemValue;
            set => ItemValue = value;
        }

        public MeasurementNameItem(string name) : base(name)
        {
        }
    }
}
