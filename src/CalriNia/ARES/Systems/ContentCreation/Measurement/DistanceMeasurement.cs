/*
 * Base measurement record holding a start and end point, the local transform of its visual object
 * and flags describing its placement state. Derived types add a middle point and override Name,
 * Mode and Length. The constructor gives each instance a new Guid and a creation timestamp.
 * CompareTo orders instances by that timestamp, so a sorted collection follows creation order.
 */
using System;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class DistanceMeasurement : IComparable<DistanceMeasurement>
    {
        public const string DISTANCE_NAME = "Distance";

        /// <summary>
        /// At most one decimal is shown for angles and two for distances. For example, 12.34 is
        /// shown as "12.3 °" and 1.5 as "1.5".
        /// </summary>
        public const string MEASUREMENT_ANGLE_FORMAT = "##0.# °";
        public const string MEASUREMENT_DISTANCE_FORMAT = "##0.##";

        public Guid Id { get; set; }

        public Transform Root;
        public Func<FloatUtilities.System> UnitsSystemFunc;

        public virtual string Name => DISTANCE_NAME;
        
        public virtual MeasurementMode Mode => MeasurementMode.Distance;

        public virtual float Length => Vector3.Distance(StartPoint, EndPoint);

        public Vector3 StartPoint;
        public Vector3 EndPoint;

        private DateTime _creationTimestamp { get; }

        public bool HasStartPoint;
        public bool HasMiddlePoint;
        public bool IsInteractable;
        /// <summary>
        /// Identity local position, rotation and scale until UpdatePositions replaces it with the
        /// caller's TransformInfo.
        /// </summary>
        public TransformInfo MeasurementObjectTransform = new TransformInfo
        {
            LocalPosition = Vector3.zero,
            LocalRotation = Quaternion.identity,
            LocalScale = Vector3.one
        };

        public DistanceMeasurement()
        {
            Id = Guid.NewGuid();
            _creationTimestamp = DateTime.Now;
        }

        /// <summary>
        /// Equal Ids compare as 0. Otherwise the creation times decide, so two different
        /// measurements stamped in the same clock tick also compare as 0.
        /// </summary>
        public int CompareTo(DistanceMeasurement other)
        {
            if (Id == other.Id)
            {
                return 0;
            }

            return _creationTimestamp.CompareTo(other._creationTimestamp);
        }
        
        public override string ToString()
        {
            return $"{Name}, Mode:{Mode}";
        }

        /// <summary>
        /// Derived overrides call this first and then read their extra points from the same
        /// arguments.
        /// </summary>
        public virtual void UpdatePositions(UpdateArgs updateArgs)
        {
            StartPoint = updateArgs.Start;
            EndPoint = updateArgs.End;
            MeasurementObjectTransform = updateArgs.TransformInfo;
        }
    }
}
