/*
 * Computes the initial great-circle bearing from Target1 to Target2 from their latitudes and
 * longitudes. It then draws a line from Target1's render container along world forward, sized to
 * the distance between both containers. An arc sweeps from that line by the bearing, and the angle
 * is printed in degrees.
 */
using _Absorber.App.Components.Absorber.Model;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace _Absorber.App.Components.UI.MeasuredDisplay
{
    public class MeasuredBearingDisplayGhost : MeasuringTapeDisplayGhost
    {
        [SerializeField] private LineRenderer directionLine;
        [SerializeField] private BezierDataProvider arcLine;
        private float angle;
        /// <summary>
        /// Sets this display to the measured angle
        /// </summary>
        protected override void SetDisplay()
        {
            // Both targets must be UniversalMapLocatable for the drawing steps below, which read
            // their RenderContainer.
            var longDif = (float)(Target2.MapCoords.Longitude - Target1.MapCoords.Longitude) * Mathf.Deg2Rad;
            // Treat coordinates as points on a sphere.
            float y = Mathf.Cos((float)Target2.MapCoords.Latitude * Mathf.Deg2Rad) * Mathf.Sin(longDif);
            float x = Mathf.Cos((float)Target1.MapCoords.Latitude * Mathf.Deg2Rad) * Mathf.Sin((float)Target2.MapCoords.Latitude * Mathf.Deg2Rad) -
                    Mathf.Sin((float)Target1.MapCoords.Latitude * Mathf.Deg2Rad) * Mathf.Cos((float)Target2.MapCoords.Latitude * Mathf.Deg2Rad) * Mathf.Cos(longDif);
            // Atan2 ranges from -π to π, so the label runs from -180 to 180; e.g. Target2 due east
            // of Target1 on the equator gives y = sin(longDif), x = 0 and 90°.
            float radAngleBetween = Mathf.Atan2(y, x); // in radians

            directionLine.SetPosition(0, (Target1 as UniversalMapLocatable).RenderContainer.transform.position);
            directionLine.SetPosition(1, (Target1 as UniversalMapLocatable).RenderContainer.transform.position
                + Vector3.forward * Vector3.Distance((Target1 as UniversalMapLocatable).RenderContainer.transform.position, (Target2 as UniversalMapLocatable).RenderContainer.transform.position));

            //deltaAlpha = total angle / number of line segments
            float deltaAlpha = radAngleBetween / (arcLine.PointCount - 1);
            //arc's radius must be half of the line length
            float arcRadius = Vector3.Distance(directionLine.GetPosition(1), directionLine.GetPosition(0)) / 2;
            // Point 0 lies on the forward line at half its length, and the last point is rotated
            // by the full bearing; at least two arc points are needed for deltaAlpha.
            for (int i = 0; i < arcLine.PointCount; i++)
            {
                var newVecPoint = directionLine.GetPosition(0);
                //x = a⋅sin(i⋅Δα)
                newVecPoint.x += arcRadius * Mathf.Sin(deltaAlpha * i);
                //z = a⋅cos(i⋅Δα)
                newVecPoint.z += arcRadius * Mathf.Cos(deltaAlpha * i);
                arcLine.SetPoint(i, newVecPoint);
            }
            angle = (radAngleBetween * Mathf.Rad2Deg);
            _textElement.text = string.Format("{0}°", angle);
        }

    }
}
