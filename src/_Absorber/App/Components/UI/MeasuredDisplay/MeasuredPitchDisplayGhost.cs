/*
 * Computes the pitch from Target1 up or down to Target2 as the arcsine of their altitude
 * difference over their distance including altitude. It draws a level line at Target1's height
 * toward Target2, plus an arc that rises or falls from that line by the pitch.
 */
using _Absorber.App.Components.Absorber.Model;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace _Absorber.App.Components.UI.MeasuredDisplay
{
    public class MeasuredPitchDisplayGhost : MeasuringTapeDisplayGhost
    {
        [SerializeField] private LineRenderer directionLine;
        [SerializeField] private BezierDataProvider arcLine;

        /// <summary>
        /// Protected so subclasses can print the pitch after calling SetDisplay.
        /// </summary>
        protected float angle;

        /// <summary>
        /// Sets this display to the measured pitch
        /// </summary>
        protected override void SetDisplay()
        {
            float d = (float)ConversionHelper.GetDistanceBetweenLocationsWithAltitude(Target1.MapCoords, Target2.MapCoords);
            // When the distance is zero only "NA" is shown; line, arc and angle keep their
            // previous values.
            if (d == 0f)
            {
                _textElement.text = "NA";
                return;
            }
            // E.g. Target2 5 m higher at a distance of 10 m gives asin(0.5), 30 degrees; a lower
            // Target2 gives a negative angle.
            float a = Mathf.Asin((float)(Target2.MapCoords.Altitude - Target1.MapCoords.Altitude) / d); // in radians


            directionLine.SetPosition(0, (Target1 as UniversalMapLocatable).RenderContainer.transform.position);
            directionLine.SetPosition(1, new Vector3(
                (Target2 as UniversalMapLocatable).RenderContainer.transform.position.x,
                (Target1 as UniversalMapLocatable).RenderContainer.transform.position.y,
                (Target2 as UniversalMapLocatable).RenderContainer.transform.position.z
                ));

            //deltaAlpha = total angle / number of line segments
            float deltaAlpha = a / (arcLine.PointCount - 1);
            //arc's radius must be half of the line length
            float arcRadius = Vector3.Distance(directionLine.GetPosition(0), directionLine.GetPosition(1)) / 2;
            float lineHorizDist = directionLine.GetPosition(1).x - directionLine.GetPosition(0).x;
            float lineVertDist = directionLine.GetPosition(1).z - directionLine.GetPosition(0).z;

            // Heading in the xz plane measured from +z; Atan covers only half the circle, so the
            // Sign of the z difference below picks the side, and a zero z difference uses +x.
            float directionLineAngle = (lineVertDist == 0) ? Mathf.PI / 2 : Mathf.Atan(lineHorizDist / lineVertDist);
            for (int i = 0; i < arcLine.PointCount; i++)
            {
                var newVecPoint = directionLine.GetPosition(0);
                //y = a⋅sin(i⋅Δα)
                newVecPoint.y += arcRadius * Mathf.Sin(deltaAlpha * i);
                // Horizontal part of the arc radius at step i, split along the heading into z and
                // x offsets.
                float arcRadius2 = arcRadius * Mathf.Cos(deltaAlpha * i) * Mathf.Sign(lineVertDist);
                newVecPoint.z += arcRadius2 * Mathf.Cos(directionLineAngle);
                newVecPoint.x += arcRadius2 * Mathf.Sin(directionLineAngle);
                arcLine.SetPoint(i, newVecPoint);
            }
            angle = a * Mathf.Rad2Deg;
            _textElement.text = string.Format("{0}°", angle);
        }
    }
}
