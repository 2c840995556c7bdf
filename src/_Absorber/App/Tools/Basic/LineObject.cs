/*
 * Builds and maintains the grabbable handles for a drawn line: one per point, plus a midpoint
 * handle between each neighbouring pair, with midpoint i between points i and i+1. Overrides of
 * the base class's visual hooks keep both lists in step as points are added, removed, moved,
 * inserted or cleared. User input runs the other way. Grabbing a midpoint asks the server to
 * insert a point at its position. Releasing a point asks the server either to remove it, when it
 * overlaps a neighbour, or to store its new position.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.MixedReality.Toolkit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace _Absorber.App.Tools.Basic
{
    [AbsLog("")]
    public class LineObject : DrawnObject
    {
        [SerializeField]
        private GameObject linePointPrefab;

        [SerializeField]
        private GameObject lineMidPointPrefab;

        /// <summary>
        /// Once at least one point exists, _lineMidpoints holds one entry fewer than _linePoints.
        /// </summary>
        private List<LinePoint> _linePoints = new List<LinePoint>();
        private List<LineMidpoint> _lineMidpoints = new List<LineMidpoint>();

        /// <summary>
        /// Midpoint i sits between points i and i+1, so grabbing midpoint 2 inserts a new point at
        /// index 3, at the midpoint's local position.
        /// </summary>
        internal void MidpointToPoint(LineMidpoint point)
        {
            var index = _lineMidpoints.IndexOf(point);
            Logger.Debug(this, $"Midpoint {index} to become real point");
            var pos = _lineMidpoints[index].transform.localPosition;
            InsertPoint_ServerRPC(index + 1, pos);
        }

        internal void LinePointUpdate(LinePoint point)
        {
            var index = _linePoints.IndexOf(point);
            var overlapArea = point.GetOverlapList();
            // Neighbours wrap around, so with 5 points, point 0's previous neighbour is point 4,
            // and the first and last points count as adjacent.
            var prevPoint = _linePoints[(index - 1 + _linePoints.Count) % _linePoints.Count];
            var nextPoint = _linePoints[(index + 1) % _linePoints.Count];

            // Dropping a point onto a neighbour deletes it; any other release only sends the new
            // position.
            if (overlapArea.Contains(prevPoint) || overlapArea.Contains(nextPoint))
            {
                RemovePoint_ServerRPC(index);
            }
            else
            {
                UpdatePoint_ServerRPC(index, point.transform.localPosition);
            }
        }

        protected override void ClearPointVisuals()
        {
            foreach (var point in _linePoints)
            {
                Destroy(point.gameObject);
            }
            _linePoints.Clear();

            foreach (var midPoint in _lineMidpoints)
            {
                Destroy(midPoint.gameObject);
            }
            _lineMidpoints.Clear();
        }
        protected override void GeneratePointVisuals(Vector3 point)
        {
            var linePoint = GenerateLinePoint(point);
            _linePoints.Add(linePoint);

            // The first point gets no midpoint; each later point appends one and places it between
            // the last two points.
            if (_linePoints.Count < 2) return;

            var linePointMid = GenerateMidpoint();

            _lineMidpoints.Add(linePointMid);

            RealignMidPoint(_lineMidpoints.Count - 1);
        }

        protected override void RemovePointVisuals(int index)
        {
            var point = _linePoints[index];
            _linePoints.RemoveAt(index);
            Destroy(point.gameObject);

            // The only point of a line has no midpoint to drop.
            if (_lineMidpoints.Count == 0) return;

            // Removing point 0 drops midpoint 0, and removing point k drops midpoint k-1; the
            // remaining midpoint that followed it now joins the new neighbours.
            if (index == 0)
            {
                var midPoint = _lineMidpoints[index];
                _lineMidpoints.RemoveAt(index);
                Destroy(midPoint.gameObject);
            }
            else
            {
                var midPoint = _lineMidpoints[index - 1];
                _lineMidpoints.RemoveAt(index - 1);
                Destroy(midPoint.gameObject);
            }

            // For example, with 4 points, removing point 2 leaves old midpoint 2 at index 1, and
            // realigning new point 2 recenters it between new points 1 and 2; removing the last
            // point needs no realign.
            if (index < _linePoints.Count)
            {
                RealignMidPoint(index);
            }
        }

        protected override void UpdatePointVisuals(int index, Vector3 newPosition)
        {
            _linePoints[index].transform.localPosition = newPosition;

            // Recenters the midpoints on both sides of the moved point.
            RealignMidPoint(index);
        }

        protected override void OnListUpdate_InsertPoint(Vector3 point, int index)
        {
            var linePoint = GenerateLinePoint(point);
            _linePoints.Insert(index, linePoint);


            // The new midpoint goes to index-1, or to 0 when inserting at the start; then every
            // midpoint is realigned because the insert shifted which points each one sits between.
            var i = Mathf.Clamp(index - 1, 0, int.MaxValue);

            var linePointMid = GenerateMidpoint();

            _lineMidpoints.Insert(i, linePointMid);

            RealignMidpoints();
        }

        private LinePoint GenerateLinePoint(Vector3 position)
        {
            // Handles live under RenderContainer, so every position in these lists is local to it.
            var pointObject = Instantiate(linePointPrefab, mapLocatablePoint.RenderContainer.transform);
            pointObject.transform.localPosition = position;
            var point = pointObject.AddComponent<LinePoint>();
            point.owner = this;

            return point;
        }

        private LineMidpoint GenerateMidpoint()
        {
            var linePointMid = Instantiate(lineMidPointPrefab, mapLocatablePoint.RenderContainer.transform)
                .AddComponent<LineMidpoint>();
            linePointMid.owner = this;
            return linePointMid;
        }

        /// <summary>
        /// Places midpoint index-1 halfway to the previous point and midpoint index halfway to the
        /// next, skipping sides that do not exist; points at (0,0,0) and (2,0,0) put midpoint 0 at
        /// (1,0,0).
        /// </summary>
        private void RealignMidPoint(int index)
        {
            var point = _linePoints[index].transform.localPosition;
            if (index > 0)
            {
                _lineMidpoints[index - 1].transform.localPosition =
                    (point + _linePoints[index - 1].transform.localPosition) / 2;
            }

            if (index < _linePoints.Count - 1)
            {
                _lineMidpoints[index].transform.localPosition =
                    (point + _linePoints[index + 1].transform.localPosition) / 2;
            }
        }

        public void RealignMidpoints()
        {
            for (var i = 0; i < _linePoints.Count; i++)
            {
                RealignMidPoint(i);
            }
        }

        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy =
            new(ZLog.GetLogger<LineObject>);

        /// <summary>
        /// Runs at the start of each play session; a logger created in an earlier run is replaced
        /// so the next access fetches a new one from ZLog.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<LineObject>);
            }
        }


        internal class LineMidpoint : MonoBehaviour
        {
            public ObjectManipulator objectManip;
            public LineObject owner;
            private Collider col;

            public void Awake()
            {
                objectManip = GetComponent<ObjectManipulator>();
                objectManip.OnManipulationStarted.AddListener(OnGrab);
                col = GetComponent<Collider>();
            }

            public void OnDestroy()
            {
                objectManip.OnManipulationStarted.RemoveListener(OnGrab);
            }

            /// <summary>
            /// Grabbing never drags the midpoint: it requests a new point and ends the manipulation
            /// at once.
            /// </summary>
            void OnGrab(ManipulationEventData eventData)
            {
                owner.MidpointToPoint(this);
                objectManip.ForceEndManipulation();
            }

            public List<Collider> GetOverlapList()
            {
                return Physics.OverlapBox(col.bounds.center, col.bounds.size / 2).ToList();
            }
        }

        internal class LinePoint : MonoBehaviour
        {
            public ObjectManipulator objectManip;
            public LineObject owner;

            private Collider col;

            public void Awake()
            {
                objectManip = GetComponent<ObjectManipulator>();
                objectManip.OnManipulationEnded.AddListener(OnGrabEnd);
                col = GetComponent<Collider>();
            }

            public void OnDestroy()
            {
                objectManip.OnManipulationEnded.RemoveListener(OnGrabEnd);
            }

            /// <summary>
            /// Fires only when the drag ends, so a point is sent to the server once per release,
            /// not every frame.
            /// </summary>
            void OnGrabEnd(ManipulationEventData eventData)
            {
                owner.LinePointUpdate(this);
            }

            /// <summary>
            /// Tests a box matching this point's collider bounds and keeps only hits that carry a
            /// LinePoint.
            /// </summary>
            public List<LinePoint> GetOverlapList()
            {
                return Physics.OverlapBox(col.bounds.center, col.bounds.size / 2)
                    .Select(x => x.GetComponent<LinePoint>()).Where(x => x != null).ToList();
            }
        }
    }
}
