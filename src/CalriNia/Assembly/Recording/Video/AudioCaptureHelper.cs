/*
 * On Awake, uses EnsureComponent to get an AudioCapture on the main camera's object and assigns it
 * as the audio capture of the VideoCaptureCtrl that RequireComponent keeps on this object.
 */
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using Microsoft.MixedReality.Toolkit.Utilities;
using RockVR.Video;
using UnityEngine;

namespace CalriNia.Assembly.Recording.Video
{
    [RequireComponent(typeof(VideoCaptureCtrl))]
    public class AudioCaptureHelper : MonoBehaviour
    {
        private void Awake()
        {
            EnsureAudioCaptureOnMainCamera();
        }
        
        private void EnsureAudioCaptureOnMainCamera()
        {
            var videoCaptureCtrl = GetComponent<VideoCaptureCtrl>();
            videoCaptureCtrl.audioCapture = CameraCache.Main.gameObject.EnsureComponent<AudioCapture>();

        }
    }
}
