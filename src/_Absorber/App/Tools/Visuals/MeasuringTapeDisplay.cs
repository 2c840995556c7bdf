/*
 * Shows the measured distance between two map-located targets on text labels: total distance
 * including altitude, horizontal and vertical parts, slope angle, an up or down arrow and an
 * optional compass heading. A polling loop started on enable recomputes every 500 ms, or every
 * frame while IsGrabbed is set. It does nothing while a target is missing or the tooltip object is
 * inactive, and it is cancelled on disable. ForceUpdate lets callers push two locations directly.
 */
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Visual;
using Cysharp.Threading.Tasks;
using Sirenix.OdinInspector;
using System;
using System.Threading;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Tools.Visuals
{
    public class MeasuringTapeDisplay : SerializedMonoBehaviour
    {
        [SerializeField]
        protected TMP_Text distanceElement;

        [SerializeField]
        private TMP_Text textElementAngles;

        [SerializeField]
        private TMP_Text textElementHorizontalDistance;

        [SerializeField]
        private TMP_Text textElementVerticalDistance;

        [SerializeField]
        private TMP_Text textElementHeading;

        [SerializeField]
        private Transform arrowIcon;

        [SerializeField]
        private DepthMeasuringLine depthLine;

        [SerializeField]
        private GameObject disableTarget;

        public UniversalMapLocatable Target1;
        public UniversalMapLocatable Target2;

        /// <summary>
        /// Added to both Altitude and RelativeAltitude of the first location before measuring.
        /// </summary>
        public float target1Offset = 0.0f;

        public bool IsGrabbed = false;

        private readonly TimeSpan _displayDelay = TimeSpan.FromMilliseconds(500);
        private CancellationTokenSource _distanceSource;

        private void OnEnable()
        {
            // Cancelling any previous source before creating a new one leaves only one polling
            // loop running.
            _distanceSource?.Cancel();
            _distanceSource = new CancellationTokenSource();
            _distanceSource.RegisterRaiseCancelOnDestroy(this);
            UpdateDistance(_distanceSource.Token).Forget();
            // The tooltip starts hidden, so the loop idles until SetDisplayTooltipState(true) is
            // called.
            SetDisplayTooltipState(false);
        }

        private void OnDisable()
        {
            _distanceSource?.Cancel();
            _distanceSource = null;
        }

        public void SetDisplayTooltipState(bool isDisplaying)
        {
            disableTarget.gameObject.SetActive(isDisplaying);
        }

        public void ForceUpdate(Location a, Location b)
        {
            SetDistance(a, b);
        }

        async UniTaskVoid UpdateDistance(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                if (Target1 == null || Target2 == null)
                {
                    await UniTask.Delay(_displayDelay, cancellationToken: token);
                    continue;
                }

                if (!disableTarget.activeSelf)
                {
                    await UniTask.Delay(_displayDelay, cancellationToken: token);
                    continue;
                }

                SetDistance(Target1.MapCoords, Target2.MapCoords);

                if (IsGrabbed)
                {
                    await UniTask.NextFrame(cancellationToken: token);
                }
                else
                {
                    await UniTask.Delay(_displayDelay, cancellationToken: token);
                }
            }
        }

        void SetDistance(Location locationA, Location locationB)
        {
            // The offset is applied to Clone()'s result rather than to the location as passed in.
            if (target1Offset != 0f)
            {
                locationA = locationA.Clone();

                locationA.Altitude += target1Offset;
                locationA.RelativeAltitude += target1Offset;
            }

            var distance = (float) ConversionHelper.GetDistanceBetweenLocationsWithAltitude(locationA,
                locationB);

            // A zero distance shows "NA" and leaves every other label unchanged.
            if (distance == 0)
            {
                distanceElement.text = "NA";
                return;
            }

            distanceElement.text = distance.ToString("0.0");
            var mathDistance = ConversionHelper.GetMapDistanceBetweenLocationsAsHorizontalAndVertical(locationA,
                locationB);
            // Values above 1000 show whole numbers and smaller ones a single decimal: 1234.56
            // shows "1235" and 12.34 shows "12.3".
            var rounding = mathDistance[0] > 1000 ? "0" : "0.0";
            textElementHorizontalDistance.text = mathDistance[0].ToString(rounding);
            rounding = mathDistance[1] > 1000 ? "0" : "0.0";

            // The vertical label is unsigned; direction comes from the arrow, whose z rotation is
            // -90 by default and 90 when the vertical part is negative.
            textElementVerticalDistance.text = Math.Abs(mathDistance[1]).ToString(rounding);
            var arrowRotation = new Vector3(arrowIcon.transform.localRotation.x,
                arrowIcon.transform.localRotation.x, -90);

            if (Math.Sign(mathDistance[1]) < 0) arrowRotation.z = 90;
            arrowIcon.transform.localRotation = Quaternion.Euler(arrowRotation);
            var trigVector = new Vector2((float) mathDistance[0], (float) mathDistance[1]);
            // Vector2.Angle is unsigned, so horizontal 3 and vertical 4 give 53.1, and vertical -4
            // also gives 53.1.
            var taperAngle = Vector2.Angle(Vector2.right, trigVector);

            textElementAngles.text = $"{taperAngle:0.0}";

            if (textElementHeading != null) SetHeading();
        }

        /// <summary>
        /// Takes both targets into WorldContainer space and flattens them to y = 0. It measures the
        /// signed angle from +z about the up axis, then maps it into 0 to 360, so -90 becomes 270.
        /// </summary>
        void SetHeading()
        {
            var worldContainer = MonoBehaviourSingleton<AbsorberSceneManager>.Instance.WorldContainer.transform;
            if (worldContainer == null || Target1 == null || Target2 == null) return;

            var endWorld = worldContainer.InverseTransformPoint(MonoBehaviourSingleton<LocationMapService>.Instance
                .MapToWorldPosition(Target2.MapCoords));

            endWorld.y = 0;

            var startWorld = worldContainer.InverseTransformPoint(MonoBehaviourSingleton<LocationMapService>.Instance
                .MapToWorldPosition(Target1.MapCoords));

            startWorld.y = 0;

            var dir = (endWorld - startWorld).normalized;

            var angle = Vector3.SignedAngle(Vector3.forward, dir, Vector3.up);

            if (angle < 0) angle += 360f;

            textElementHeading.text = $"{angle:0.0}";
        }
    }
}
