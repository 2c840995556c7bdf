/*
 * Keeps a clipping camera framed on an AbsorberMap's rendered area, in edit mode as well as play
 * mode. Every frame, Update reads the map's dimensions and publishes them, together with the
 * inverted scaling ratio, as global shader values. It reconfigures the camera only when the
 * dimensions or the pixel budget change. An orthographic camera gets a new size. A perspective
 * camera gets a rotation, field of view, far plane and a resized target texture. The pixel budget
 * is read from application settings once, on first use, and stays fixed after that.
 */
using System;
using UnityEngine;
using _Absorber.Core;
using _Absorber.Core.Maps;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.Infrastructure.Maps.Utility
{
    /// <summary>
    /// <para>(mostly) handles positioning and initializing of an orthographic camera for clipping the backing <c>RenderTexture</c> of an Absorber Map.</para>
    /// </summary>
    /// <remarks>
    /// This camera can also be the perspective type, but in the current implementation, we mostly use orthographic behaviour
    /// </remarks>
    [RequireComponent(typeof(Camera))]
    [ExecuteAlways]
    [AbsLog("")]
    public class ScaleClippingCamToMap : SerializedMonoBehaviour
    {
        private static readonly int MapScaleRatio = Shader.PropertyToID("_MapScaleRatio");
        private static readonly int MapSize = Shader.PropertyToID("_MapSize");
        private static readonly Quaternion DefaultRot = Quaternion.Euler(90, 0, 0);
        private static readonly Quaternion FlippedRot = Quaternion.Euler(90, 90, 0);

        /// <summary>
        /// Read once, falling back to 2 megapixels if no ApplicationSettingsManager instance exists
        /// at first access; later changes to the settings are not seen.
        /// </summary>
        private static readonly Lazy<float> MegaPixelCountLazy = new(() => MonoBehaviourSingleton<ApplicationSettingsManager>.Instance == null ? 2f : MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.MapSettings.TilesetCameraMegaPixels);

        /// <summary>
        /// Total pixel count for the target texture. For example, 2 megapixels gives 2 * 1024 *
        /// 1024 = 2,097,152 pixels.
        /// </summary>
        private static readonly Lazy<int> MapResolutionLazy = new(() => (int) (MegaPixelCountLazy.Value * 1024 * 1024));
        private static int MapResolution => MapResolutionLazy.Value;

        [SerializeField] private AbsorberMap mapRend;
        [SerializeField] private Camera clippingCam;
        /// <summary>
        /// Starts at (1,1), and _lastResolution starts at 0, so the first Update configures the
        /// camera unless MapResolution is 0 and the map measures exactly 1 by 1.
        /// </summary>
        private Vector2 _lastDim = Vector2.one;

        private int _lastResolution;
        [SerializeField] private bool useMapAspect = true;

        /// <summary>
        /// Derived from the map each frame when useMapAspect is set; otherwise it acts as a fixed
        /// ratio that the map is fitted into.
        /// </summary>
        [OdinSerialize] public float AspectRatio { get; protected set; }
        public bool UseMapAspect => useMapAspect;

        /// <summary>
        /// Fraction that enlarges the orthographic size, or shortens the projection distance used
        /// for the perspective field of view, within ±10% in the inspector.
        /// </summary>
        [field: SerializeField, Range(-.1f, .1f)] public float SizeOffsetPercent { get; set; }

        /// <inheritdoc />
        private void Awake()
        {
            if (mapRend == null) mapRend = GetComponentInParent<AbsorberMap>();
        }

        /// <summary>
        /// Main Update loop causing camera settings to be adjusted if necessary.
        /// </summary>
        private void Update()
        {
            // Also skipped while a prefab is open for editing, since ExecuteAlways makes this run
            // in the editor.
            if (mapRend == null || PlatformUtils.IsInPrefabStage()) return;

            var dim = mapRend.GetMapDimensions();
            // Orthographic size is half the visible height, so by default the map's height fills
            // the view.
            var scale = dim.y / 2;

            if (useMapAspect) AspectRatio = dim.x / dim.y;
            // With a fixed aspect, a map wider than the aspect allows is fitted by its width. For
            // example, dimensions 400 by 100 with AspectRatio 2 give 400 > 200, so scale becomes
            // 400 / 2 / 2 = 100 instead of 50.
            if (useMapAspect == false && dim.x > dim.y * AspectRatio) scale = dim.x / AspectRatio / 2;

            Shader.SetGlobalVector(MapSize, new Vector4(dim.x, dim.y, 1, 1));

            // Inverse of the map scaling ratio; a ratio of 0.5 publishes 2.
            var mapRatio = 1 / mapRend.GetMapScalingRatio();
            Shader.SetGlobalFloat(MapScaleRatio, mapRatio);
            // The shader globals above are refreshed every frame, but the camera is only touched
            // when the dimensions or pixel budget differ from the last values applied.
            if (_lastResolution == MapResolution && _lastDim == dim) return;
            _lastDim = dim;
            _lastResolution = MapResolution;

            clippingCam.aspect = AspectRatio;

            if (clippingCam.orthographic)
            {
                OrthoLogic(scale);
                return;
            }

            PerspectiveLogic(dim);
        }

        private void OrthoLogic(float scale)
        {
            // For example, scale 50 with SizeOffsetPercent 0.05 gives 52.5.
            clippingCam.orthographicSize = scale + (scale * SizeOffsetPercent);
        }

        private void PerspectiveLogic(Vector2 dim)
        {
            float wFov, hFov;

            // wFov always ends up holding the longer side. For a wider-than-tall map, the extra
            // 90° yaw turns the camera so that this longer side lies along its vertical field of
            // view.
            if (dim.x > dim.y)
            {
                transform.localRotation = FlippedRot;
                wFov = dim.x;
                hFov = dim.y;
            }
            else
            {
                transform.localRotation = DefaultRot;
                wFov = dim.y;
                hFov = dim.x;
            }

            // The camera's local height above the map serves as the projection distance and,
            // below, as the far clip plane.
            var proj = transform.localPosition.y;
            var halfHsize = wFov / 2;
            // Vertical field of view that spans the longer side at that distance, shortened by
            // SizeOffsetPercent to widen the view. For example, long side 100, height 50 and
            // offset 0 give 2 * atan(50 / 50) = 90 degrees.
            var vfFOV = 2 * Mathf.Atan(halfHsize / (proj - (proj * SizeOffsetPercent))) * Mathf.Rad2Deg;

            // Replaces the AspectRatio set in Update with a value of at most 1, so the shorter
            // side runs horizontally.
            clippingCam.aspect = hFov / wFov;
            clippingCam.fieldOfView = vfFOV;
            clippingCam.farClipPlane = proj;


            // Without a target texture only the projection changes.
            if (clippingCam.targetTexture == null) return;

            // Sizes the texture so that width times height is about MapResolution at this aspect.
            // For example, 2,097,152 pixels at aspect 0.5 gives h = sqrt(4,194,304) = 2048 and a
            // width of 1024.
            int h = (int)Math.Sqrt(MapResolution / clippingCam.aspect);
            // Released before resizing, since a RenderTexture that is already created cannot
            // change size in place.
            clippingCam.targetTexture.Release();
            clippingCam.targetTexture.width = (int)(h * clippingCam.aspect);
            clippingCam.targetTexture.height = h;
        }

        #region Logging

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<ScaleClippingCamToMap>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<ScaleClippingCamToMap>());
        }

        #endregion
    }
}
