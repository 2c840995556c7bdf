/*
 * Holds a measurement's identifier string under the key MeasurementItemId.Id; MeasurementFactory
 * reads IdValue and parses it as a Guid.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class MeasurementIdItem : StringItem
    {
        [NonSerialized]
        public new const MeasurementItemId ItemType = MeasurementItemId.Id;

        protected override ValueType Type => MeasurementItemId.Id;

        public string IdValue
        {
            get => ItemValue;
            set => ItemValue = value;
        }

        public MeasurementIdItem(string id) : base(id)
        {
        }
    }
}
