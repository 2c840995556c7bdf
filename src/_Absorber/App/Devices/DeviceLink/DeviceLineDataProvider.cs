/*
 * Supplies a fixed three-point polyline to the MRTK line system. Points are read and written by
 * index. A normalized length from 0 to 1 is spread over the two segments in proportion to their
 * lengths, so points move at even speed along the whole line.
 */
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace _Absorber.App.Devices.DeviceLink
{
    public class DeviceLineDataProvider : BaseMixedRealityLineDataProvider
    {
        [SerializeField] private Vector3[] _points = new Vector3[3];

        public override int PointCount => 3;

        protected override Vector3 GetPointInternal(float normalizedLength)
        {
            // Same sum as WorldLength, with the first segment's length kept for the share below.
            float firstLength = Vector3.Distance(_points[0], _points[1]);
            float worldLength = firstLength + Vector3.Distance(_points[1], _points[2]);
            // A zero total length returns the first point instead of dividing by zero.
            if (worldLength <= 0f) { return _points[0]; }
            // Share of the total length taken by the first segment. For points (0,0,0), (1,0,0)
            // and (1,3,0) it is 1/4 = 0.25. A normalized length of 0.5 then falls in the second
            // segment at (0.5 - 0.25) / 0.75 = 1/3, which is (1,1,0).
            float fPercentage = firstLength / worldLength;
            float remainingPercentage = 1 - fPercentage;

            if (normalizedLength <= fPercentage)
            {
                return Vector3.Lerp(_points[0], _points[1], normalizedLength / fPercentage);
            }
            else
            {
                return Vector3.Lerp(_points[1], _points[2], (normalizedLength - fPercentage) / remainingPercentage);
            }
        }
        protected override Vector3 GetPointInternal(int pointIndex)
        {
            return _points[pointIndex];
        }
        protected override float GetUnClampedWorldLengthInternal()
        {
            return WorldLength;
        }
        protected override void SetPointInternal(int pointIndex, Vector3 point)
        {
            // Indices above 2 are ignored, keeping the array at three points.
            if(pointIndex > 2) { return; }

            _points[pointIndex] = point;
        }
   
        private float WorldLength
        {
            get
            {
                return Vector3.Distance(_points[0], _points[1]) + Vector3.Distance(_points[1], _points[2]);
            }
        }
    }
}
