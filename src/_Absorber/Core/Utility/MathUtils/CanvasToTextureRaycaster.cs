/*
 * Lets the UI event system pick 3D objects seen through a camera whose image is shown inside a
 * canvas panel. It maps each pointer position into the rendered texture before casting a physics
 * ray. Raycast asks ComputeRayAndDistance, which reads the shared CanvasToTextureRaycasterData,
 * for the texture-space ray and how far to cast it. It then gathers physics hits, sorts them
 * nearest first, drops hits on bounded layers that fall outside the camera-height box, and shifts
 * each distance by its layer's priority offset. Awake must run first so the priority layer union
 * used in the physics mask is built.
 */
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.EventSystems;
using ZLinq;

namespace _Absorber.Core.Utility.MathUtils
{
    [AbsLog("")]
    public class CanvasToTextureRaycaster : BaseRaycaster
    {
        /// <summary>
        /// Shared mapping state; Raycast returns no results until its panel rect, render rect and
        /// texture are all set.
        /// </summary>
        [SerializeField] private CanvasToTextureRaycasterData canvasData;
        
        /// <summary>
        /// Zero means every hit is collected with an allocating RaycastAll; a positive value caps
        /// the hit count and reuses a buffer of that size.
        /// </summary>
        [SerializeField] protected int maxRayIntersections;
        /// <summary>
        /// Size that _hits was last built for, so the buffer is rebuilt only when
        /// maxRayIntersections changes at runtime.
        /// </summary>
        private int _lastMaxRayIntersections;
        private RaycastHit[] _hits;

        [SerializeField] private Camera targetCamera;
        
        public override int sortOrderPriority => 0;
        public override int renderOrderPriority => int.MaxValue;

        private Rect? ScreenRect => canvasData.PanelRect;
        private Rect? RenderRect => canvasData.RenderRect;

        public override Camera eventCamera => targetCamera;

        /// <summary>
        /// Limits hits to layers both rendered by the camera and named in some priority entry; -1
        /// (all layers) when there is no camera.
        /// </summary>
        private int FinalEventMask =>
            eventCamera != null ? eventCamera.cullingMask & finalPriorLayerMask : -1;

        [SerializeField] private List<LayerPriority> priorityList = new();
        [SerializeField] private LayerMask layersWithBounds = ~0;

        /// <summary>
        /// Rebuilt in Awake from priorityList, so any value saved with the component is
        /// overwritten.
        /// </summary>
        [SerializeField, HideInInspector] private LayerMask finalPriorLayerMask = ~0;

        protected override void Awake()
        {
            base.Awake();
            // Bitwise union of every entry, e.g. masks for layers 3 and 5 combine to 0b101000.
            finalPriorLayerMask = priorityList.AsValueEnumerable().Select(x => x.mask).Aggregate((x, y) => x | y);
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (!RenderRect.HasValue || !ScreenRect.HasValue)
            {
                return;
            }

            int num = 0;
            Ray ray = new Ray();
            float distanceToClipPlane = 0f;
            Vector2 transformedScreenPoint = eventData.position;
            // Gets the ray through the texture point, the display index and the cast length; a
            // false result means the pointer is on another display or outside this camera's view.
            if (!ComputeRayAndDistance(eventData, ref ray, out num, out distanceToClipPlane, out transformedScreenPoint))
            {
                return;
            }
            
            int size;

            if (maxRayIntersections == 0)
            {
                _hits = Physics.RaycastAll(ray, distanceToClipPlane, FinalEventMask);
                size = _hits.Length;
            }
            else
            {
                if (_lastMaxRayIntersections != maxRayIntersections)
                {
                    _hits = new RaycastHit[maxRayIntersections];
                    _lastMaxRayIntersections = maxRayIntersections;
                }

                size = Physics.RaycastNonAlloc(ray, _hits, distanceToClipPlane, FinalEventMask);
            }

            
            if (size == 0)
            {
                return;
            }

            if (_hits == null)
            {
                return;
            }

            // Only the first size entries belong to this cast, since RaycastNonAlloc fills just
            // that many and the rest of the buffer can hold older hits.
            if (size > 1)
            {
                System.Array.Sort(_hits, 0, size, new RaycastHitComparer());
            }

            var camHeightJobData = ScriptableObjectSingleton<CamHeightData>.Instance.GetJobData();

            for (int i = 0; i < size; i++)
            {
                var rayCastHit = _hits[i];

                var go = rayCastHit.collider.gameObject;
                int goLayer = go.layer;

                // True when goLayer's bit is in layersWithBounds, e.g. layer 8 is bit 256; such
                // hits count only if they land inside the camera-height box.
                if (layersWithBounds == (layersWithBounds | 1 << goLayer))
                {
                    if (!camHeightJobData.IsPositionInBox(rayCastHit.point))
                        continue;
                }

                float objectDistance = CalcDistanceFromMask(rayCastHit.distance, goLayer);

                RaycastResult raycastResult = new RaycastResult()
                {
                    gameObject = go,
                    module = this,
                    distance = objectDistance,
                    worldPosition = rayCastHit.point,
                    worldNormal = rayCastHit.normal,
                    screenPosition = eventData.position,
                    displayIndex = num,
                    index = resultAppendList.Count,
                    sortingLayer = 0,
                    sortingOrder = 0
                };

                resultAppendList.Add(raycastResult);
            }
        }

        /// <summary>
        /// Converts the pointer to render-texture pixels; if the display reports a nonzero
        /// position, its z is the display index and other displays are rejected, otherwise the
        /// converted point is used as is. The point must lie inside the camera's pixel rect. Cast
        /// length is the clip range divided by the ray's z component, e.g. near 0.3, far 100.3 and
        /// z 0.5 give 200; a near-zero z gives infinity.
        /// </summary>
        private bool ComputeRayAndDistance(PointerEventData eventData, ref Ray ray, out int eventDisplayIndex, out float distanceToClipPlane, out Vector2 transformedScreenPoint)
        {
            eventDisplayIndex = 0;
            distanceToClipPlane = 0;
            transformedScreenPoint = eventData.position;
            if (!canvasData.HasData)
            {
                return false;
            }

            Vector2 screenPosition = canvasData.TransformScreenPointToRenderPoint(eventData.position);

            transformedScreenPoint = screenPosition;
            Vector3 vector = Display.RelativeMouseAt(transformedScreenPoint);

            if (vector != Vector3.zero)
            {
                eventDisplayIndex = (int)vector.z;
                if (eventDisplayIndex != eventCamera.targetDisplay)
                {
                    return false;
                }
            }
            else
            {
                vector = transformedScreenPoint;
            }

            if (!eventCamera.pixelRect.Contains(vector))
            {
                return false;
            }

            ray = eventCamera.ScreenPointToRay(vector);
            float d = ray.direction.z;
            distanceToClipPlane = Mathf.Approximately(0f, d)
                ? float.PositiveInfinity
                : Mathf.Abs((eventCamera.farClipPlane - eventCamera.nearClipPlane) / d);

            return true;
        }

        /// <summary>
        /// Adds the offset of the first priorityList entry whose mask includes the layer, so list
        /// order settles overlapping masks; e.g. distance 10 with offset -2 reports 8. Layers in no
        /// entry keep the raw distance.
        /// </summary>
        float CalcDistanceFromMask(float defaultDistance, int objectMask)
        {
            foreach (var layer in priorityList.AsValueEnumerable().Where(layer => layer.mask == (layer.mask | 1 << objectMask)))
            {
                return defaultDistance + layer.offset;
            }

            return defaultDistance;
        }

        #region Logging

        /// <summary>
        /// Replaces a logger created in an earlier play session, since static fields can survive
        /// when domain reload is skipped.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if(_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<CanvasToTextureRaycaster>());
            }
        }
        
        static ILogger Logger => _loggerLazy.Value;
        static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<CanvasToTextureRaycaster>());
        #endregion
        
        [System.Serializable]
        private record struct LayerPriority
        {
            public LayerMask mask;
            public float offset;
        }
        
        private class RaycastHitComparer : IComparer<RaycastHit>
        {
            /// <summary>
            /// Ascending distance, so the nearest hit comes first.
            /// </summary>
            public int Compare(RaycastHit x, RaycastHit y)
            {
                return x.distance.CompareTo(y.distance);
            }
        }
    }
}
