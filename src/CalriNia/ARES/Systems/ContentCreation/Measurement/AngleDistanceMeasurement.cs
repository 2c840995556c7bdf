/*
 * Extends the angle measurement to also report both leg lengths: Length now measures start to
 * middle, and Length2 measures middle to end.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class AngleDistanceMeasurement : AngleMeasurement
    {
        public const string ANGLE_AND_DIST_NAME = "Distance and Angle";

        public override string Name => ANGLE_AND_DIST_NAME;

        /// <summary>
        /// Overrides the base start-to-end distance, so code that reads Length on the base type
        /// gets the first leg here.
        /// </summary>
        public override float Length => Vector3.Distance(StartPoint, MiddlePoint);
        public float Length2 => Vector3.Distance(MiddlePoint, EndPoint);

        public override MeasurementMode Mode => MeasurementMode.AngleAndDistance;
    }
}
