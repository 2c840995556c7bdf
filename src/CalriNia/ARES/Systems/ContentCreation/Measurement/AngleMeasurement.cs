/*
 * Adds a middle vertex to the distance measurement and derives the angle at that vertex in two
 * complementary forms. UpdatePositions lets the base copy start, end and transform, then takes the
 * middle point from the same arguments.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class AngleMeasurement : DistanceMeasurement
    {
        public const string ANGLE_NAME = "Angle";

        public Vector3 MiddlePoint;

        public float Angle1 => CalculateAngle(true);
        public float Angle2 => 360 - Angle1;

        public override string Name => ANGLE_NAME;

        public override MeasurementMode Mode => MeasurementMode.Angle;

        private float CalculateAngle(bool isClockwiseAngle)
        {
            var v1 = MiddlePoint - StartPoint;
            var v2 = MiddlePoint - EndPoint;

            var plane = new Plane(MiddlePoint, StartPoint, EndPoint);

            var angle = Vector3.SignedAngle(v1, v2, plane.normal);

            // SignedAngle returns a value in -180..180, and the clockwise branch maps it into
            // 0..360. For example, -90 becomes 270, which makes Angle2 equal 90, while 60 stays 60
            // and Angle2 becomes 300.
            return isClockwiseAngle ? angle >= 0 ? angle : 360 + angle : angle <= 0 ? -angle : 360 - angle;
        }

        public override void UpdatePositions(UpdateArgs updateArgs)
        {
            base.UpdatePositions(updateArgs);
            MiddlePoint = updateArgs.Middle;
        }
    }
}
