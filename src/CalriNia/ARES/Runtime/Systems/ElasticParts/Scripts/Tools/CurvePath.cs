/*
 * Turns a list of points into three AnimationCurves, one per axis, so Evaluate returns a point on
 * the path for a parameter running from 0 at the first point to 1 at the last. Each point is keyed
 * at its running distance along the path divided by the total length, so the parameter advances
 * evenly with distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Tools
{
    [Serializable]
    public class CurvePath
    {
        public float TotalLength { get; private set; }

        private AnimationCurve animationCurveX;
        private AnimationCurve animationCurveY;
        private AnimationCurve animationCurveZ;
        private readonly IEnumerable<Vector3> path;

        public CurvePath(IEnumerable<Vector3> path)
        {
            this.path = path;
            CreatePath();
        }

        public Vector3 Evaluate(float value)
        {
            var valueX = animationCurveX.Evaluate(value);
            var valueY = animationCurveY.Evaluate(value);
            var valueZ = animationCurveZ.Evaluate(value);

            return new Vector3(valueX, valueY, valueZ);
        }

        private void CreatePath()
        {
            // With a null path the curves stay null and Evaluate throws.
            if (path is null)
            {
                return;
            }

            animationCurveX = new AnimationCurve();
            animationCurveY = new AnimationCurve();
            animationCurveZ = new AnimationCurve();
            var pathList = path.ToList();

            // Element 0 keeps its default of 0, so the first point is keyed at time 0. For points
            // (0,0,0), (3,0,0), (3,4,0) the running lengths are 0, 3, 7 and the keys 0, 3/7, 1.
            var timeKey = new float[pathList.Count];

            TotalLength = 0f;
            for (var i = 1; i < pathList.Count; i++)
            {
                var distance = Vector3.Distance(pathList[i - 1], pathList[i]);
                TotalLength += distance;
                timeKey[i] = TotalLength;
            }

            for (var i = 0; i < timeKey.Length; i++)
            {
                // A single point, or points that all coincide, give TotalLength 0 and NaN keys.
                timeKey[i] /= TotalLength;
            }

            for (var i = 0; i < pathList.Count; i++)
            {
                var timing = timeKey[i];
                var point = pathList[i];
                animationCurveX.AddKey(timing, point.x);
                animationCurveY.AddKey(timing, point.y);
                animationCurveZ.AddKey(timing, point.z);
            }
        }
    }
}
