/*
 * Shows panoramas by switching the target's material to a panorama material and driving its
 * azimuth and tilt shader properties, instead of rendering a separate image. It accepts only
 * images whose width is exactly twice their height. The _isPano flag makes onPanoAdded and
 * onPanoRemoved fire once per change between showing and not showing a panorama. The extraction
 * overloads return the given or stored texture unchanged.
 */
using _Absorber.Core.Maps.Features.Sequence;
using _Absorber.Infrastructure.Visual;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

using Microsoft.Extensions.Logging;
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.App.Map.Utility
{
    [AbsLog]
    public partial class ShaderPanoProcessor : MonoBehaviour, IPanoramaProcessor
    {
        [SerializeField]
        private Material defaultMaterial, panoramaMaterial;
        
        [SerializeField]
        private MaterialTextureController targetController;
        [SerializeField]
        private MeshRenderer targetRenderer;

        private static readonly string AzimuthPropertyName = "_ImageAzimuth";
        
        private static readonly string TiltPropertyName = "_ImageTilt";

        private Texture2D _targetTexture;
        private float _headingOffset;
        private float _tiltOffset;
        private bool _isPano;

        public UnityEvent onPanoAdded = new();
        public UnityEvent onPanoRemoved = new();

        public void SetPano(Texture2D image)
        {
            // For example, 2048x1024 gives 2 and is accepted, while 1920x1080 gives about 1.78 and
            // is only logged at trace level, leaving the current texture, material and flag as
            // they were.
            var aspect = (float)image.width / image.height;
            if (aspect != 2)
            {
                Logger.Trace(this, $"Received non pano image of aspect {aspect}, skipping!");
                return;
            }
            _targetTexture = image;
            targetController.SetMaterial(panoramaMaterial);
            // Re-sends the stored heading after the material switch, so a heading set before
            // SetPano still applies to the panorama material.
            targetRenderer.material.SetFloat(AzimuthPropertyName, _headingOffset);
            // Repeated SetPano calls while a panorama is shown do not raise onPanoAdded again.
            if (!_isPano)
            {
                _isPano = true;
                onPanoAdded.Invoke();
            }
        }

        public void ClearPano()
        {
            _targetTexture = null;
            targetController.SetMaterial(defaultMaterial);
            // Clearing when nothing is shown still resets the material but raises no event.
            if (_isPano)
            {
                onPanoRemoved.Invoke();
                _isPano = false;
            }
        }

        public void SetPanoHeading(float heading)
        {
            _headingOffset = heading;
            targetRenderer.material.SetFloat(AzimuthPropertyName, _headingOffset);
        }

        public void SetPanoTilt(float tilt)
        {
            _tiltOffset = tilt;
            targetRenderer.material.SetFloat(TiltPropertyName, _tiltOffset);
        }

        /// <summary>
        /// Only yaw is used; Unity's eulerAngles.y lies in 0 to 360, and pitch and roll are
        /// ignored.
        /// </summary>
        public void SetPanoRotation(Quaternion rotation)
        {
            SetPanoHeading(rotation.eulerAngles.y);
        }

        /// <summary>
        /// The rotation argument has no effect here, since the shader applies heading at display
        /// time.
        /// </summary>
        public UniTask<Texture2D> ExtractImageFromPano(Texture2D panoTexture, Quaternion cameraHeading)
        {
            return UniTask.FromResult(panoTexture);
        }

        public UniTask<Texture2D> ExtractImageFromPano(Texture2D panoTexture)
        {
            return UniTask.FromResult(panoTexture);
        }

        public UniTask<Texture2D> ExtractImageFromPano()
        {
            return UniTask.FromResult(_targetTexture);
        }
    }
}
