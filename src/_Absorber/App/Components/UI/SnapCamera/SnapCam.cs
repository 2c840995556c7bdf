/*
 * Renders its camera into an off-screen square texture and saves the result as a PNG under the
 * cached data path. Awake caches the camera, optionally finds a parent ObjectManipulator, and
 * optionally subscribes TakeSnapShot to the BundleLocatableForSnap UI event. OnDestroy removes
 * that subscription under the same flag. Each request waits for the end of the frame, swaps the
 * camera's target texture, renders, reads the pixels, encodes and writes them, then restores the
 * previous render targets.
 */
using System;
using System.IO;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Singleton;
using _Absorber.Settings.Raw;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.App.Components.UI.SnapCamera
{
    /// <summary>
    /// Camera component that takes a screenshot to the local application data  folder
    /// </summary>
    [RequireComponent(typeof(Camera))]
    [Obsolete]
    public class SnapCam : SerializedMonoBehaviour
    {
        [SerializeField]
        private int resWidth = 1080;

        [SerializeField]
        private int resHeight = 1080;

        [SerializeField]
        private bool useEvent = true;

        [SerializeField]
        private bool autoPosition = true;

        private Camera _snapCam;
        private ObjectManipulator _objectManipulator;

        private void Awake()
        {
            _snapCam = GetComponent<Camera>();
            // The manipulator is only looked up when autoPosition is set, so OnEnable's
            // repositioning needs both the flag and a parent ObjectManipulator.
            if (autoPosition)
                _objectManipulator = GetComponentInParent< ObjectManipulator>();
            if (useEvent)
            {
                MonoBehaviourSingleton<AbsorberUIEventHandler>
                .Instance.SubscribeToEvent(_Absorber.Core.Events.AbsorberUI.EventUIType.BundleLocatableForSnap,
                                           TakeSnapShot
                                          );
            }
        }
         private void OnEnable()
        {
            if ((_objectManipulator != null)
             && (autoPosition))
            {

                // Places the manipulated host 0.3 units along the main camera's forward direction;
                // for a camera at the origin facing +Z, it lands at (0, 0, 0.3).
                var camTransform = Camera.main.transform;
                _objectManipulator.HostTransform.position = camTransform.position + (camTransform.forward * 0.3f);
            }
        }

        private void OnDestroy()
        {
            if (useEvent)
            {
                MonoBehaviourSingleton<AbsorberUIEventHandler>
                .Instance.UnsubscribeToEvent(_Absorber.Core.Events.AbsorberUI.EventUIType.BundleLocatableForSnap,
                                             TakeSnapShot
                                            );
            }
        }

        public void TakeSnapShot()
        {
            TakeSnapShot(null);
        }

        /// <param name="arg0">Ignored</param>
        public void TakeSnapShot(AbsorberUIEventData arg0)
        {
            // The token is tied to this component's destruction, so a pending capture stops at its
            // await if the object is destroyed first, and no rendering or file write happens.
            AwaitEndOfFrame(this.GetCancellationTokenOnDestroy())
            .Forget();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage",
                                                         "CDC009:Implementation of \'IDisposable\' without destructor",
                                                         Justification = "<Pending>"
                                                        )]
        private async UniTaskVoid AwaitEndOfFrame(CancellationToken cancelToken)
        {
            // Waiting for the end of the frame lets the capture run after the frame's rendering,
            // with the scene in its final state for that frame.
            await UniTask.WaitForEndOfFrame(this, cancelToken);

            var rt       = _snapCam.targetTexture;
            // Uses a 24-bit depth buffer, and the capture always uses the configured resWidth by
            // resHeight, independent of the camera's previous target size.
            var snapRt = new RenderTexture(resWidth, resHeight, 24);
            _snapCam.targetTexture = snapRt;

            var screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);

            _snapCam.Render();
            // ReadPixels copies from whichever RenderTexture is active, so the snapshot texture is
            // made active just for the read, and the previous one is kept to restore afterwards.
            var prevActive = RenderTexture.active;
            RenderTexture.active = _snapCam.targetTexture;
            screenShot
               .ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            byte[] bytes = screenShot.EncodeToPNG();
            // The name pattern is Snapshot_1080x1080_ followed by a
            // year-month-day-hour-minute-second stamp with the default size; the stamp has
            // one-second resolution, so a second capture within the same second writes to the same
            // file.
            File.WriteAllBytes(DataPath.CachedDataPath
                             + $"/Snapshot_{resWidth}x{resHeight}_"
                             + $"{DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss")}.png",
                               bytes
                              );
            // Restores the camera's original target and the active texture, then releases and
            // destroys both temporary textures so each capture frees what it allocated.
            _snapCam.targetTexture = rt;
            RenderTexture.active = prevActive;
            snapRt.Release();
            Destroy(snapRt);
            Destroy(screenShot);
        }
    }
}
