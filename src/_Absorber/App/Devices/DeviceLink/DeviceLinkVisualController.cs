/*
 * Draws a link line between an anchor and a pivot and animates its texture. Each LateUpdate writes
 * the pivot end, midpoint and anchor into the three-point data provider, then redraws. The pivot
 * end is pulled back to the first surface on the bounds layer between the two. The line uses its
 * own copy of the replacement material; the copy's tiling follows the line's world length and its
 * offset scrolls when animation is on.
 */
using Microsoft.MixedReality.Toolkit.Utilities;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using UnityEngine;

namespace _Absorber.App.Devices.DeviceLink
{
    [RequireComponent(typeof(DeviceLineDataProvider))]
    public class DeviceLinkVisualController : MixedRealityLineRenderer
    {
        [SerializeField] private bool animateLine;
        [SerializeField] private float lineScaleMultiplier = 1;
        [SerializeField] private float timeMultiplier = 1;
        [SerializeField] private LineRenderer _rend;
        [SerializeField] private Material replacementMat;
        public Transform anchor;
        public Transform midPoint;
        public Transform pivot;
        public Transform raycastColPoint;
        [SerializeField] private bool reverseDirection;
        [SerializeField] private bool autoLinkToDevice;

        private float _offsetTimer = 1;
        private Material _matInstance;
        private const string BoundsLayerName = "FrustrumProjection";
        /// <summary>
        /// Static, so all instances share it; each Awake sets it again to the same mask.
        /// </summary>
        private static int BoundsLayerMask;

        private void Awake()
        {
            _rend = GetComponent<LineRenderer>();
            // Each instance gets its own material copy, so changing tiling and offset does not
            // affect other lines.
            _matInstance = new Material(replacementMat);
            LineMaterial = _matInstance;
            _rend.material = _matInstance;
            BoundsLayerMask = LayerMask.GetMask(BoundsLayerName);
        }

        private void Start()
        {
            if (autoLinkToDevice)
            {
                var device = GetComponentInParent<UniversalDevice>();
                // Uses the parent device's render container as the anchor; it stays null when no
                // device is found.
                anchor = device?.RenderContainer?.transform;
            }
        }

        public void LateUpdate()
        {
            SetAnchorAndPivot();

            UpdateLine();
        }

        void SetAnchorAndPivot()
        {
            // Nothing is moved until both anchor and pivot are set, and only in play mode.
            if( anchor == null || pivot == null || !Application.isPlaying) { return; }

            Vector3 start = anchor?.position ?? Vector3.zero;
            Vector3 end = pivot?.position ?? Vector3.one;

            Vector3 target = (end - start);

            // Casts from the pivot back toward the anchor over their full distance. The first hit
            // on the bounds layer becomes the end, so the line stops at that surface.
            if (Physics.Raycast(new Ray(end, -target), out var hit, target.magnitude, BoundsLayerMask))
            {
                end = hit.point;
            }

            if (raycastColPoint != null)
            {
                raycastColPoint.transform.position = end;
            }

            // Point 2 is the anchor and point 0 is the end, so the line data runs from the pivot
            // side to the anchor.
            LineDataSource.SetPoint(2, start);
            LineDataSource.SetPoint(0, end);
            // Midpoint is the average of the ends. For example, (0,0,0) and (2,0,4) give (1,0,2).
            // midPoint must be assigned whenever anchor and pivot are.
            var point = start + end;
            point /= 2;
            LineDataSource.SetPoint(1, point);
            midPoint.position = point;
        }
        protected override void UpdateLine()
        {
            base.UpdateLine();

            int direction = reverseDirection ? -1 : 1;
            if (animateLine)
            {
                _offsetTimer += Time.deltaTime * timeMultiplier * direction;
                // Float remainder keeps the dividend's sign. Forward, the offset wraps within 0 to
                // 1, so 0.98 + 0.05 = 1.03 becomes 0.03. Reversed, once below zero it stays
                // between -1 and 0.
                _offsetTimer %= direction;
            }

            // Outside play mode only the base line is updated; the material is left untouched.
            if (!Application.isPlaying)
            {
                return;
            }

            float lineLength = lineDataSource.UnClampedWorldLength * lineScaleMultiplier;
            // Tiling grows with length, multiplier and the object's x scale. A length of 2,
            // multiplier 1 and scale 0.5 give a tiling of 1.
            _matInstance.mainTextureScale = new Vector2(lineLength * transform.lossyScale.x, 1);
            _matInstance.mainTextureOffset = new Vector2(_offsetTimer, 1);
        }
    }
}
