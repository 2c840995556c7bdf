// Stand-in for the AVPro Movie Capture recorder component (RenderHeads capture plug-in, not served): there is no native encoder, so nothing is recorded or written.
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Plugins.UnityClientPlugins.AVProMovieCapture.Runtime.Utility
{
    public class AVProRecorder : MonoBehaviour
    {
        public void SetRecordingDirectory(string directory)
        {
        }

        public void Capture()
        {
        }

        public void Stop()
        {
        }

        /// <summary>Completes at once: no frame is captured.</summary>
        public UniTask CaptureScreenshot(bool screenFlashEffect, Vector2 resolution)
        {
            return UniTask.CompletedTask;
        }

        public void SwitchCaptureCamera(Camera captureCamera)
        {
        }
    }
}
