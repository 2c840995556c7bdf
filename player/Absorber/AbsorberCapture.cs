/*
 * Builds the capture part of the scene in code. One GameObject carries the recording bridge, the
 * screenshot taker with its child view objects, and the microphone listener. Every serialized
 * reference is filled through AbsorberScenes.Set, and the screenshot taker receives the same
 * bridge, so both capture paths share one recorder bridge.
 */
using _Absorber.App.Utility.Screenshot;
using _Absorber.Core.Utility.Platform;
using Dissonance;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using Plugins.UnityClientPlugins.AVProMovieCapture.Runtime.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Absorber.Player
{
    /// <summary>
    /// UIClientScene's capture objects (006): the recording bridge on the AVPro recorder with the desktop's folders, the
    /// screenshot taker with its countdown and preview canvases, and the microphone's signal listener, whose mute event
    /// the scene binds to the voice session's mute.
    /// </summary>
    public static class AbsorberCapture
    {
        public static void Populate()
        {
            var capture = new GameObject("Capture");
            // The object stays inactive while its components are added and wired, so their Awake
            // and OnEnable run only at the final SetActive(true), with the references already in
            // place.
            capture.SetActive(false);
            var bridge = capture.AddComponent<RecordingBridge>();
            AbsorberScenes.Set(bridge, "recorder", capture.AddComponent<AVProRecorder>());
            AbsorberScenes.Set(bridge, "_platformHooks", new StandalonePlatformFunctions());

            var taker = capture.AddComponent<ScreenshotTaker>();
            var view = AbsorberScenes.Child(capture, "ScreenshotView");
            AbsorberScenes.Set(taker, "cam", AbsorberScenes.Child(view, "PreviewCamera").AddComponent<Camera>());
            AbsorberScenes.Set(taker, "radialView", view.AddComponent<RadialView>());
            var text = AbsorberScenes.Child(view, "Countdown");
            AbsorberScenes.Set(taker, "textCanvas", text.AddComponent<CanvasGroup>());
            AbsorberScenes.Set(taker, "targetText", text.AddComponent<TextMeshProUGUI>());
            var preview = AbsorberScenes.Child(view, "Preview");
            AbsorberScenes.Set(taker, "previewCanvas", preview.AddComponent<CanvasGroup>());
            AbsorberScenes.Set(taker, "previewImage", preview.AddComponent<RawImage>());
            AbsorberScenes.Set(taker, "bridge", bridge);

            var microphone = capture.AddComponent<DissonanceSignalListener>();
            // DissonanceComms is looked up once, here; the mute listener writes to that instance,
            // so one must already exist in the scene when Populate runs.
            var comms = Object.FindObjectOfType<DissonanceComms>();
            var muted = new UnityEvent<bool>();
            // The event's bool goes straight to IsMuted: true mutes the voice session and false
            // unmutes it.
            muted.AddListener(state => comms.IsMuted = state);
            AbsorberScenes.Set(microphone, "toggleAudioEvent", muted);
            capture.SetActive(true);
        }
    }
}
