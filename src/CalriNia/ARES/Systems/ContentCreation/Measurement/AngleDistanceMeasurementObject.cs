/*
 * Adds two edge-length labels to the angle measurement visual. On each re-render, after the base
 * render, it reads the world positions of the start, middle and end point visuals, measures each
 * edge, and formats the length in the current unit system. Each label is placed just past its
 * outer point, pushed away from the middle point by _distanceTextOffset. The first label's
 * visibility follows the start point, and the second follows the indicator.
 */
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class AngleDistanceMeasurementObject : AngleMeasurementObject
    {
        [SerializeField]
        private TextMeshPro _firstEdgeDistanceText;
        [SerializeField]
        private TextMeshPro _secondEdgeDistanceText;
        /// <summary>
        /// World-space distance from an outer point to its length label, measured away from the
        /// middle point.
        /// </summary>
        [SerializeField]
        protected float _distanceTextOffset = 0.03f;

        protected override void SetStartPointVisible(bool visible)
        {
            base.SetStartPointVisible(visible);
            _firstEdgeDistanceText.gameObject.SetActive(visible);
        }

        public override void ReRender()
        {
            base.ReRender();

            Vector3 startPointVisualPosition = _startPointVisual.transform.position;
            Vector3 middlePointVisualPosition = _middlePointVisual.transform.position;
            Vector3 endPointVisualPosition = _endPointVisual.transform.position;

            Vector3 firstEdgeDirectionVector = middlePointVisualPosition - startPointVisualPosition;
            Vector3 secondEdgeDirectionVector = endPointVisualPosition - middlePointVisualPosition;
            // Update First Length text
            Vector3 firstEdgeMiddlePointAproxmiation = startPointVisualPosition + (startPointVisualPosition - middlePointVisualPosition).normalized * _distanceTextOffset;
            _firstEdgeDistanceText.text = firstEdgeDirectionVector.magnitude.ToUnitString("##0.##", GetCurrentUnitsSystem.Invoke());
            _firstEdgeDistanceText.transform.position = firstEdgeMiddlePointAproxmiation;

            // Update Second Length text
            Vector3 secondEdgeMiddlePointAproxmiation = endPointVisualPosition + (endPointVisualPosition - middlePointVisualPosition).normalized * _distanceTextOffset;
            _secondEdgeDistanceText.text = secondEdgeDirectionVector.magnitude.ToUnitString("##0.##", GetCurrentUnitsSystem.Invoke());
            _secondEdgeDistanceText.transform.position = secondEdgeMiddlePointAproxmiation;
        }

        public override void UpdateTextOnUnitSystemChanged()
        {
            // Lengths are converted to a unit string only while rendering, so a unit change just
            // redraws both labels.
            ReRender();
        }

        protected override void SetIndicatorVisible(bool visible)
        {
            base.SetIndicatorVisible(visible);
            _secondEdgeDistanceText.gameObject.SetActive(visible);
        }


    }
}
