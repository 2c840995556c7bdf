/*
 * Extends the pitch display to also show the straight-line distance, the pitch magnitude, and the
 * horizontal and vertical distances between two locations. An arrow icon is turned to show whether
 * the vertical part is negative.
 */
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Utility.MathUtils;
using System;
using UnityEngine;

namespace _Absorber.App.Components.UI.MeasuredDisplay
{
    public class MeasurePitchAndDistance : MeasuredPitchDisplayGhost
    {
        [SerializeField] private TMPro.TMP_Text _textElementAngles;
        [SerializeField] private TMPro.TMP_Text _textElementHorizontalDistance;
        [SerializeField] private TMPro.TMP_Text _textElementVerticalDistance;
        [SerializeField] private Transform arrowIcon;

        protected override void SetDisplay()
        {
            // The base call runs first so angle holds the fresh pitch before it is printed.
            base.SetDisplay();
            CalculateAndDisplay(Target1.MapCoords, Target2.MapCoords);
        }

        protected override void SetDisplay(Location loc1, Location loc2)
        {
            // This overload leaves angle at whatever the last base SetDisplay computed.
            CalculateAndDisplay(loc1, loc2);
        }

        private void CalculateAndDisplay(Location loc1, Location loc2)
        {
            var dist = ConversionHelper.GetDistanceBetweenLocationsWithAltitude(loc1, loc2);
            var distanceHV = ConversionHelper.GetMapDistanceBetweenLocationsAsHorizontalAndVertical(loc1, loc2);

            _textElement.text = dist.ToString("0.0") + "m";
            _textElementAngles.text = Mathf.Abs(angle).ToString("0.0") + "°";
            _textElementHorizontalDistance.text = "H: " + distanceHV[0].ToString("0.0") + "m";
            var z = distanceHV[1];
            var localRotationDestination = new Vector3(
                arrowIcon.transform.localRotation.x,
                arrowIcon.transform.localRotation.x,
                -90
                );

            // A negative vertical distance turns the arrow to 90 degrees about z, otherwise it is
            // -90; e.g. a value of -3.2 gives z = 90 and the text "V: 3.2m".
            if (Math.Sign(z) < 0)
            {
                localRotationDestination.z = 90;
            }

            arrowIcon.transform.localRotation = Quaternion.Euler(localRotationDestination);

            _textElementVerticalDistance.text = "V: " + Math.Abs(distanceHV[1]).ToString("0.0") + "m";
        }
    }
}
