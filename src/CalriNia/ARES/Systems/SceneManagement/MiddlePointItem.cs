/*
 * Holds the middle vertex of an angle measurement as a Vector3 under
 * MeasurementItemId.MiddlePoint; the constructor argument named end becomes that point.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class MiddlePointItem : Vector3Item
    {
        [NonSerialized]
        public new const MeasurementItemId ItemType = MeasurementItemId.MiddlePoint;

        protected override ValueType Type => MeasurementItemId.MiddlePoint;

        public Vector3 MiddlePoint
        {
            get => Value;
            set => Value = value;
        }

        public MiddlePointItem(Vector3 end) : base(end)
        {
        }
    }
}
