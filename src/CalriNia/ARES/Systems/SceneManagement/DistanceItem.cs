/*
 * Saved form of a distance measurement and base of the angle variants. Each value is kept twice:
 * as a public field and as a child item under its MeasurementItemId. The Get…Item methods look
 * those children up and return null when one is absent or of another type. Identity is the Id
 * alone, so equality, hashing and the collection's replace-on-add agree.
 */
using System;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class DistanceItem : BaseSerializableItem, IEquatable<DistanceItem>
    {
        public MeasurementMode Mode;
        public Vector3 StartPoint;
        public Vector3 EndPoint;
        public float Length;
        public bool IsInteractable;

        public DistanceItem() { }
        
        public MeasurementIdItem GetIdItem()
        {
            return GetItemById(MeasurementItemId.Id) as MeasurementIdItem;
        }

        public StartPointItem GetStartPointItem()
        {
            return GetItemById(MeasurementItemId.StartPoint) as StartPointItem;
        }

        public MiddlePointItem GetMiddlePointItem()
        {
            return GetItemById(MeasurementItemId.MiddlePoint) as MiddlePointItem;
        }
        
        public EndPointItem GetEndPointItem()
        {
            return GetItemById(MeasurementItemId.EndPoint) as EndPointItem;
        }

        /// <summary>
        /// Children are added in a fixed order; the id is stored in its string form and the mode as
        /// its integer value.
        /// </summary>
        public DistanceItem(DistanceMeasurement measure)
        {
            Id = measure.Id;
            AddItem(new MeasurementIdItem(Id.ToString()));

            Name = measure.Name;
            AddItem(new MeasurementNameItem(Name));

            Mode = measure.Mode;
            AddItem(new MeasurementModeItem((int)Mode));

            Length = measure.Length;
            AddItem(new LengthItem(Length));


            StartPoint = measure.StartPoint;
            AddItem(new StartPointItem(StartPoint));

            EndPoint = measure.EndPoint;
            AddItem(new EndPointItem(EndPoint));
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Two items with the same Id are equal even if points, length or name differ; GetHashCode
        /// uses the same Id, so dictionary and set lookups agree.
        /// </summary>
        public virtual bool Equals(DistanceItem other)
        {
            if (other == null) return false;

            if (ReferenceEquals(this, other)) return true;

            return Id.Equals(other.Id);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DistanceItem other)) return false;

            return Equals(other);
        }
        /// <summary>
        /// A null left side equals only a null right side; a non-null left with a null right falls
        /// to Equals and gives false.
        /// </summary>
        public static bool operator ==(DistanceItem distOne,
            DistanceItem distTwo)
        {
            //check for null on left side.
            if (distOne is null)
            {
                return distTwo is null;
            }

            return distOne.Equals(distTwo);
        }

        public static bool operator !=(DistanceItem distOne,
            DistanceItem distTwo)
        {
            return !(distOne == distTwo);
        }
    }
}
