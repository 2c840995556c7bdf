/*
 * Turns an equirectangular panorama into a flat 1280x720 view. It textures a container mesh with
 * the panorama, points a camera at a chosen rotation, renders once into a temporary render texture
 * and copies the result into a new Texture2D. Images whose width is not exactly twice their height
 * go to onPanoReceived unchanged. SetPano, SetPanoRotation and ClearPano only record state and
 * raise a dirty flag. ExtractImageFromPano reuses the last rendered image until that flag is
 * raised, then destroys it, renders again and raises the new image through onPanoReceived.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Sequence;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.App.Map.Utility
{
    [AbsLog]
    public class CameraRenderPanoramaProcessor : MonoBehaviour, IPanoramaProcessor
    {
        public UnityEvent<Texture2D> onPanoReceived = new UnityEvent<Texture2D>();
        [SerializeField] private Camera targetCam;
        [SerializeField] private MeshRenderer panoContainer;
        /// <summary>
        /// Panorama stored by SetPano and read by the parameterless ExtractImageFromPano; ClearPano
        /// destroys it.
        /// </summary>
        private Texture2D _targetPano;
        /// <summary>
        /// Starts true so the first extraction always renders; every setter that changes state sets
        /// it again.
        /// </summary>
        private bool _shouldUpdate = true;
        private RenderTextureDescriptor? _renderTextureDescription;
        private Quaternion _imageRotation;
        /// <summary>
        /// Last rendered output, handed back while nothing is dirty; it is destroyed before the
        /// next render, so references callers kept then point at a destroyed texture.
        /// </summary>
        private Texture2D _previousImage;

        [SerializeField]
        private GameObject panoControls;
        void Awake()
        {
            // Places the rig at (100,100,100) and hides the container and optional controls until
            // they are needed.
            transform.position = Vector3.one * 100;
            panoContainer.gameObject.SetActive(false);

            if (panoControls != null)
            {
                panoControls.SetActive(false);
            }
        }
        
        public void OnTextureDownloaded(Texture2D downloadedImage)
        {
            // The comparison is an exact float compare: 4096x2048 gives 2 and takes the render
            // path, while 1920x1080 gives about 1.78 and is forwarded unchanged.
            var aspectRatio =  (float)downloadedImage.width / downloadedImage.height;
            const float targetAspect = 2f;
            if (aspectRatio != targetAspect)
            {
                if (panoControls != null)
                {
                    panoControls.SetActive(false);
                }

                onPanoReceived.Invoke(downloadedImage);
                return;
            }

            if (panoControls != null)
            {
                panoControls.SetActive(true);
            }
            SetPano(downloadedImage);
            // Started without awaiting; the rendered image reaches listeners through
            // onPanoReceived.
            ExtractImageFromPano().Forget();
        }

        public UniTask<Texture2D> ExtractImageFromPano(Texture2D panoTexture, float heading)
        {
            return ExtractImageFromPano(panoTexture, Quaternion.Euler(0, heading, 0));
        }

        public void SetPano(Texture2D image)
        {
            // The same reference leaves the flag alone, so the cached render stays valid.
            if (_targetPano == image)
            {
                return;
            }
            _shouldUpdate = true;
            _targetPano = image;
        }

        public void ClearPano()
        {
            if (_targetPano != null)
            {
                // Destroys the very texture passed to SetPano, not a copy.
                Destroy(_targetPano);
            }
            _targetPano = null;
            _shouldUpdate = true;
        }

        public void SetPanoHeading(float heading)
        {
            SetPanoRotation(Quaternion.Euler(0, heading, 0));
        }

        public void SetPanoRotation(Quaternion rotation)
        {
            if (_imageRotation == rotation)
            {
                return;
            }
            _shouldUpdate = true;
            _imageRotation = rotation;
        }

        public UniTask<Texture2D> ExtractImageFromPano(Texture2D panoTexture, Quaternion cameraHeading)
        {
            if (_previousImage != null && !_shouldUpdate)
            {
                return UniTask.FromResult(_previousImage);
            }
            _shouldUpdate = false;
            if (_previousImage != null)
            {
                Destroy(_previousImage);
            }

            panoContainer.gameObject.SetActive(true);

            
            // The descriptor is built once, on the first render, and reused afterwards.
            _renderTextureDescription ??= new RenderTextureDescriptor(1280, 720);

            targetCam.transform.localRotation = cameraHeading;
            panoContainer.material.mainTexture = panoTexture;
            
            var renderTexture = RenderTexture.GetTemporary(_renderTextureDescription.Value);
            targetCam.targetTexture = renderTexture;
            
            targetCam.Render();
            
            // The last argument makes the texture linear; Apply(false, true) uploads it without
            // mipmaps and drops the CPU copy, so the result lives on the GPU only.
            var texture2D = new Texture2D(_renderTextureDescription.Value.width, _renderTextureDescription.Value.height, TextureFormat.RGBA32, false, true);
            texture2D.Apply(false, true);
            // The copy is made GPU-side from the camera's render target, which keeps the width and
            // height of the same descriptor.
            Graphics.CopyTexture(renderTexture, texture2D);
            // The camera is detached before the temporary texture goes back to the pool.
            targetCam.targetTexture = null;
            RenderTexture.ReleaseTemporary(renderTexture);
            _previousImage = texture2D;

            // The container is visible only for the duration of this single Render call.
            panoContainer.gameObject.SetActive(false);
            onPanoReceived.Invoke(texture2D);

            return UniTask.FromResult(_previousImage);
        }

        public UniTask<Texture2D> ExtractImageFromPano(Texture2D panoTexture)
        {
            return ExtractImageFromPano(panoTexture, _imageRotation);
        }

        public async UniTask<Texture2D> ExtractImageFromPano()
        {
            if (_targetPano == null)
            {
                // With no stored panorama, the task completes with null and no render or event
                // happens.
                return null;
            }
            return await ExtractImageFromPano(_targetPano);
        }

    }
}
