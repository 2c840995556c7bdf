/*
 * Holds a measurement's mode as an int under the key MeasurementItemId.Mode, the same integer form
 * the multiuser items use.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class MeasurementModeItem : IntItem
    {
        [NonSerialized]
        public new const MeasurementItemId ItemType = MeasurementItemId.Mode;

        protected override ValueType Type => MeasurementItemId.Mode;

        public int Mode
        {
            get => Value;
            set => Value = value;
        }

        public MeasurementModeItem(int mode) : base(mode)
        {
        }
    }
}
