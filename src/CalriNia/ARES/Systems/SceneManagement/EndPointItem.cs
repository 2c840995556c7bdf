/*
 * Child item for a measurement's end point, stored under MeasurementItemId.EndPoint; the EndPoint
 * property reads and writes the base Value.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class EndPointItem : Vector3Item
    {
        [NonSerialized] public const MeasurementItemId ItemType = MeasurementItemId.EndPoint;

        protected override ValueType Type => MeasurementItemId.EndPoint;

        public Vector3 EndPoint
        {
            get => Value;

            set => Value = value;
        }
        
        public EndPointItem(Vector3 end) : base(end)
        {
        }
    }
}
