/*
 * Holds the first point of a measurement as a Vector3 under MeasurementItemId.StartPoint;
 * MeasurementFactory reads it for every measurement mode.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class StartPointItem : Vector3Item
    {
        [NonSerialized]
        public new const MeasurementItemId ItemType = MeasurementItemId.StartPoint;

        protected override ValueType Type => MeasurementItemId.StartPoint;

        public Vector3 StartPoint
        {
            get => Value;
            set => Value = value;
        }

        public StartPointItem(Vector3 start) : base(start)
        {
        }
    }
}
