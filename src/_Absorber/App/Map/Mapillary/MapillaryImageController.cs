/*
 * Displays the parent visualizer's image on a per-instance copy of the mesh material, downloading
 * the texture once and reusing it until the pooled object is recycled. KillableAwake and
 * KillableDestroy bracket each pooled use: the first finds the parent visualizer and hides the
 * content, and the second discards the texture, bumps _useVersion and resets the mesh transform.
 * ShowImage then applies the texture, rotation and aspect ratio through UpdateRenderer.
 */
using System;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Maps.GeoJson.Impl;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using UnityEngine;
using ZLog = _Absorber.Core.Extensions.Logging.ZLog;

namespace _Absorber.App.Map.Mapillary
{
    [AbsLog]
    public class MapillaryImageController : SerializedMonoBehaviour, IKillableComponent
    {
        #region FIELDS

        [SerializeField] private MeshRenderer photoMesh;
        [SerializeField] private GameObject contentContainer;

        private Texture2D _downloadTexture;

        [SerializeField] private MapillaryImagePointVisualizer target;

        private Material _materialInstance;

        /// <summary>
        /// Incremented on each recycle so a download started during an earlier use can be
        /// recognised as stale.
        /// </summary>
        private int _useVersion;

        public Texture2D DownloadedTexture => _downloadTexture;

        #endregion

        private void Awake()
        {
            // Cloning the shared material keeps texture changes on this mesh from reaching other
            // renderers that share it.
            _materialInstance = Instantiate(photoMesh.sharedMaterial);
            photoMesh.material = _materialInstance;
        }

        void IKillableComponent.KillableAwake()
        {
            target = GetComponentInParent<MapillaryImagePointVisualizer>();

            contentContainer.SetActive(false);
        }

        void IKillableComponent.KillableDestroy()
        {
            target = null;
            // Any ShowImage still awaiting its download will see a different version and discard
            // the result.
            _useVersion++;

            if (_downloadTexture != null) Destroy(_downloadTexture);
            _downloadTexture = null;

            // Resets what ScaleToRatio changed on the mesh so the next use starts from unit scale.
            photoMesh.transform.localScale = Vector3.one;
            photoMesh.transform.localRotation = Quaternion.identity;
            photoMesh.transform.localPosition = Vector3.zero;
        }

        #region UTILITY

        public async UniTaskVoid ShowImage()
        {
            // Without a visualizer nothing is shown and the content stays hidden.
            if (target == null) return;

            contentContainer.SetActive(true);

            if (_downloadTexture == null)
            {
                var version = _useVersion;
                var tex2D = await target.GetImageAtPoint();
                // Example: version 3 is captured, the object is recycled during the await so
                // _useVersion becomes 4, and the new texture is destroyed instead of cached.
                if (version != _useVersion)
                {
                    if (tex2D != null) Destroy(tex2D);
                    return;
                }
                _downloadTexture = tex2D;
            }

            UpdateRenderer(_downloadTexture);
        }

        public void HideImage()
        {
            // Only hides the content; the cached texture is kept for the next ShowImage.
            contentContainer.SetActive(false);
        }

        private void UpdateRenderer(Texture2D img)
        {
            if (img == null || _materialInstance == null) return;
            _materialInstance.mainTexture = img;
            RotateToAzimuth();
            ScaleToRatio();
        }

        public void ScaleToRatio()
        {
            if (target == null) return;
            var ratio = target.GetAspectRatio();
            if (ratio == null) return;
            // Only x is stretched, so a ratio of 1.5 gives a scale of (1.5, 1, 1).
            photoMesh.transform.localScale = new Vector3(ratio.Value, 1, 1);
        }

        public void RotateToAzimuth()
        {
            if (target == null) return;
            var rot = target.GetImageRotation();
            if (rot == null) return;
            // Yaws the whole container by the returned rotation, in degrees, around the y axis.
            contentContainer.transform.localRotation = Quaternion.Euler(0,rot.Value,0);
        }

        #endregion

        #region MEMORY

        public void OnDestroy()
        {
            // Frees the cached texture and the material clone, both created by this object.
            if (_downloadTexture != null) Destroy(_downloadTexture);
            if (_materialInstance != null) Destroy(_materialInstance);
        }

        #endregion

        #region LOGGER

        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<MapillaryImageController>);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<MapillaryImageController>);
        }

        #endregion
    }
}
