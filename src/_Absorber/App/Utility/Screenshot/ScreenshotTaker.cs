/*
 * Takes a screenshot when a Doozy command signal or a direct call asks for one, optionally after
 * an on-screen 3-2-1-0 countdown. TakeScreenshot sets an in-use flag that drops requests arriving
 * before the current one finishes. CountDown drives the sequence: it has the RecordingBridge save
 * the image, renders the camera into a temporary texture for a preview, and fades canvases;
 * Cleanup then releases the flag. With a countdown, the saved image is 3840 by 2160 and a preview
 * is shown; without one, it uses the current screen size with a flash effect and no preview.
 * Outside play mode, OnValidate hides the canvases and the radial view.
 */
using Cysharp.Threading.Tasks;
using static Doozy.Runtime.Signals.StreamId;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using Plugins.Doozy.Runtime.SignalUtility;
using Sirenix.OdinInspector;
using System;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Absorber.App.Utility.Screenshot
{
    public class ScreenshotTaker : SerializedMonoBehaviour
    {
        [SerializeField]
        private UnityEngine.Camera cam;
        
        [SerializeField]
        private TMP_Text targetText;

        [SerializeField]
        private CanvasGroup textCanvas;
        
        [SerializeField]
        private CanvasGroup previewCanvas;
        
        [SerializeField]
        private RawImage previewImage;
        
        [SerializeField]
        private RadialView radialView;

        [SerializeField]
        private RecordingBridge bridge;

        [SerializeField, Range(0f, 3f)]
        private float TextFadeTime = 0.5f;
        
        [SerializeField, Range(0f, 5f)]
        private float PreviewFadeTime = 1f;
        
        [SerializeField, Range(0f, 5f)]
        private float PreviewLingerTime = 1f;

        private const int ResWidth = 3840;
        
        private const int ResHeight = 2160;
        
        /// <summary>
        /// Pause between countdown digits. The shorter after-delay is used once after "0" and once
        /// after the capture starts.
        /// </summary>
        private TimeSpan _screenshotDelay = TimeSpan.FromMilliseconds(1000);
        
        private TimeSpan _screenshotAfterDelay = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Blocks overlapping runs; only Cleanup, at the end of CountDown, clears it.
        /// </summary>
        private bool _inUse = false;
        
        private SignalProcessor<CommandStream, bool> _screenshotRequested = new(CommandStream.Screenshot);

        private void OnEnable()
        {
            _screenshotRequested.DataReceived += TakeScreenshot;
        }

        private void OnDisable()
        {
            _screenshotRequested.DataReceived -= TakeScreenshot;
        }

        private void OnValidate()
        {
            Configure();
        }

        public void TakeScreenshot(bool countdown)
        {
            if (_inUse)
            {
                return;
            }
            
            _inUse = true;
            
            CountDown(countdown).Forget();
        }

        /// <summary>
        /// Returns false at the first missing reference and leaves the later objects untouched. For
        /// example, without radialView nothing is changed.
        /// </summary>
        private bool Configure()
        {
            // Skipped in play mode and while a screenshot is running, so only edit-time state is
            // reset.
            if (_inUse || Application.isPlaying)
            {
                return true;
            }

            if (!radialView)
            {
                return false;
            }

            radialView.enabled = false;
            
            if (!cam)
            {
                return false;
            }

            if (!textCanvas)
            {
                return false;
            }
            
            textCanvas.gameObject.SetActive(false);
            textCanvas.alpha = 0;
            
            if (!previewCanvas)
            {
                return false;
            }
            
            previewCanvas.gameObject.SetActive(false);
            previewCanvas.alpha = 0;

            return true;
        }

        private async UniTaskVoid CountDown(bool countdown)
        {
            // The radial view is placed at the main camera and stays enabled only while the
            // countdown runs.
            radialView.enabled = true;

            radialView.transform.position = UnityEngine.Camera.main.transform.position;

            if (countdown)
            {
                textCanvas.gameObject.SetActive(true);

                targetText.text = "3";
                // Fades the text in, then the digit changes after each _screenshotDelay. With the
                // defaults, 0.5 s of fade plus 1 s, 1 s, 1 s and 0.5 s gives about 4 s before the
                // capture.
                await FadeCanvas(textCanvas, TextFadeTime, false);

                await UniTask.Delay(_screenshotDelay);

                targetText.text = "2";
                await UniTask.Delay(_screenshotDelay);

                targetText.text = "1";
                await UniTask.Delay(_screenshotDelay);

                targetText.text = "0";
                await UniTask.Delay(_screenshotAfterDelay);

                textCanvas.gameObject.SetActive(false);
            }
     
            radialView.enabled = false;
            
            // Started without being awaited, so the extra delay and the text fade overlap the
            // capture. The destroy token stops the preview steps if this object is destroyed.
            var screenshotTask = TakeScreenshot(!countdown, this.GetCancellationTokenOnDestroy());
            await UniTask.Delay(_screenshotAfterDelay);

            // The text fade-out runs even without a countdown. As a fade-out, it always leaves
            // textCanvas inactive.
            await UniTask.WhenAll(screenshotTask, FadeCanvas(textCanvas, TextFadeTime, true));

            // Runs only after both the capture and the fade have finished, so _inUse blocks new
            // requests for the whole sequence.
            Cleanup();
        }

        private async UniTask TakeScreenshot(bool screenFlashEffect, CancellationToken token)
        {
            // The bridge saves the file; the render below serves only the on-screen preview.
            await bridge.CaptureScreenshot(screenFlashEffect, screenFlashEffect ? new Vector2(Screen.width, Screen.height) : new Vector2(ResWidth, ResHeight));
            
            await UniTask.WaitForEndOfFrame(this, token);

            if (token.IsCancellationRequested)
            {
                return;
            }
            
            var originalRenderTexture = cam.targetTexture;
            // Renders one frame into a 3840x2160 temporary texture with a 32-bit depth buffer,
            // then restores the camera's own target so normal rendering continues unchanged.
            var resizeRT = cam.targetTexture = UnityEngine.RenderTexture.GetTemporary(ResWidth, ResHeight, 32);
            cam.Render();
            cam.targetTexture = originalRenderTexture;

            // The preview image keeps this texture until Cleanup clears it. Release below runs
            // whether or not a preview was shown.
            previewImage.texture = resizeRT;
            
            if (!screenFlashEffect)
            {
                await FadeCanvas(previewCanvas, 0.25f, false);
                // With the defaults, the preview fades in over 0.25 s, stays for 1 s and fades out
                // over 1 s.
                await UniTask.Delay((int)(1000 * PreviewLingerTime), false, PlayerLoopTiming.Update, token);
                await FadeCanvas(previewCanvas, PreviewFadeTime, true);
            }

            resizeRT.Release();
        }

        /// <summary>
        /// Steps alpha once per frame by frame delta time. A fade-in activates the object first, a
        /// fade-out deactivates it last, and a null target returns at once.
        /// </summary>
        private async UniTask FadeCanvas(CanvasGroup target, float fadeoutTime, bool fadeOut)
        {
            if (!target)
            {
                return;
            }

            var time = 0f;
            var from = fadeOut ? 1:0;
            var to = fadeOut ? 0:1;
            
            if (!fadeOut)
            {
                target.gameObject.SetActive(true);
            }
            
            target.alpha = from;
            // A duration of zero skips the loop. Mathf.Lerp clamps, so an overshoot past
            // fadeoutTime on the last frame still lands on the target, and the final assignment
            // sets it exactly.
            while (time < fadeoutTime)
            {
                await UniTask.DelayFrame(1);

                time += Time.deltaTime;

                var progress = Mathf.Lerp(from, to, time / fadeoutTime);
                target.alpha = progress;
            }
            
            target.alpha = to;
            
            if (fadeOut)
            {
                target.gameObject.SetActive(false);
            }
        }
        
        
        /// <summary>
        /// Clears the in-use flag and drops the preview texture reference.
        /// </summary>
        private void Cleanup()
        {
            _inUse = false;
            
            if (previewImage.texture)
            {
                previewImage.texture = null;
            }
        }
    }
}
