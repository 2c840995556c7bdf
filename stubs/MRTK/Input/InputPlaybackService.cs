// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.InputPlaybackService: loads an input animation file and, while playing,
// raises its hand joint frames through the input system as the frame time advances.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class InputPlaybackService : BaseInputDeviceManager, IMixedRealityInputPlaybackService
    {
        private readonly Dictionary<Handedness, IMixedRealityInputSource> sources = new Dictionary<Handedness, IMixedRealityInputSource>();
        private InputAnimation animation;
        private int nextFrame;

        public InputPlaybackService(IMixedRealityInputSystem inputSystem, string name = null, uint priority = DefaultPriority, BaseMixedRealityProfile profile = null)
            : base(inputSystem, name ?? "Input Playback Service", priority, profile)
        {
        }

        public bool IsPlaying { get; private set; }

        public float Duration => animation?.Duration ?? 0f;

        public float LocalTime { get; set; }

        public InputAnimation Animation => animation;

        public void Play()
        {
            if (animation == null || IsPlaying)
            {
                return;
            }

            IsPlaying = true;
        }

        public void Pause()
        {
            IsPlaying = false;
        }

        public void Stop()
        {
            IsPlaying = false;
            LocalTime = 0f;
            nextFrame = 0;
            foreach (var source in sources)
            {
                Service?.RaiseSourceLost(source.Value);
            }

            sources.Clear();
        }

        public override void Update()
        {
            if (!IsPlaying || animation == null)
            {
                return;
            }

            LocalTime += Time.deltaTime;
            while (nextFrame < animation.Frames.Count && animation.Frames[nextFrame].Time <= LocalTime)
            {
                InputAnimation.Frame frame = animation.Frames[nextFrame++];
                if (!sources.TryGetValue(frame.Hand, out IMixedRealityInputSource source))
                {
                    source = new BaseGenericInputSource($"Playback {frame.Hand} Hand", null, InputSourceType.Hand);
                    sources.Add(frame.Hand, source);
                    Service?.RaiseSourceDetected(source);
                }

                Service?.RaiseHandJointsUpdated(source, frame.Hand, frame.Joints);
            }

            if (nextFrame >= animation.Frames.Count)
            {
                Stop();
            }
        }

        public bool LoadInputAnimation(string filepath)
        {
            if (string.IsNullOrEmpty(filepath) || !File.Exists(filepath))
            {
                return false;
            }

            try
            {
                using FileStream stream = File.OpenRead(filepath);
                animation = InputAnimation.FromStream(stream);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"Failed to load input animation {filepath}: {e.Message}");
                animation = null;
                return false;
            }

            Stop();
            return true;
        }

        public Task<bool> LoadInputAnimationAsync(string filepath)
        {
            // Loads on the calling thread and returns an already completed task, unlike MRTK's
            // service, which reads the file asynchronously.
            return Task.FromResult(LoadInputAnimation(filepath));
        }
    }
}
