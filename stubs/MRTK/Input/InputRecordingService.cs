// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.InputRecordingService: records the hand joint poses raised through the input
// system while recording and saves them as an input animation file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class InputRecordingService : BaseInputDeviceManager, IMixedRealityInputRecordingService, IMixedRealityHandJointHandler
    {
        private readonly InputAnimation recordedAnimation = new InputAnimation();
        private float startTime;

        public InputRecordingService(IMixedRealityInputSystem inputSystem, string name = null, uint priority = DefaultPriority, BaseMixedRealityProfile profile = null)
            : base(inputSystem, name ?? "Input Recording Service", priority, profile)
        {
        }

        public bool IsRecording { get; private set; }

        public bool UseBufferTimeLimit { get; set; } = true;

        public float RecordingBufferTimeLimit { get; set; } = 10f;

        public void StartRecording()
        {
            if (IsRecording)
            {
                return;
            }

            IsRecording = true;
            startTime = Time.time;
            Service?.RegisterHandler<IMixedRealityHandJointHandler>(this);
        }

        public void StopRecording()
        {
            if (!IsRecording)
            {
                return;
            }

            IsRecording = false;
            Service?.UnregisterHandler<IMixedRealityHandJointHandler>(this);
        }

        public void DiscardRecordedInput()
        {
            recordedAnimation.Clear();
        }

        public void OnHandJointsUpdated(InputEventData<IDictionary<TrackedHandJoint, MixedRealityPose>> eventData)
        {
            if (!IsRecording || eventData?.InputData == null)
            {
                return;
            }

            float time = Time.time - startTime;
            recordedAnimation.AddFrame(time, eventData.Handedness, eventData.InputData);
            if (UseBufferTimeLimit)
            {
                recordedAnimation.CutoffBeforeTime(time - RecordingBufferTimeLimit);
            }
        }

        public string SaveInputAnimation(string directory = null) => SaveInputAnimation(DefaultFileName(), directory);

        public string SaveInputAnimation(string filename, string directory = null)
        {
            string path = FullPath(filename, directory);
            using (FileStream stream = File.Create(path))
            {
                recordedAnimation.ToStream(stream);
            }

            return path;
        }

        public Task<string> SaveInputAnimationAsync(string directory = null) => SaveInputAnimationAsync(DefaultFileName(), directory);

        public Task<string> SaveInputAnimationAsync(string filename, string directory = null)
        {
            // Writes the file on the calling thread and returns an already completed task, unlike
            // MRTK's service, which saves asynchronously.
            return Task.FromResult(SaveInputAnimation(filename, directory));
        }

        private static string DefaultFileName() => $"InputAnimation-{DateTime.UtcNow:yyyyMMdd-HHmmss}.{InputAnimation.Extension}";

        private static string FullPath(string filename, string directory)
        {
            string dir = string.IsNullOrEmpty(directory) ? Application.persistentDataPath : directory;
            Directory.CreateDirectory(dir);
            if (string.IsNullOrEmpty(Path.GetExtension(filename)))
            {
                filename += "." + InputAnimation.Extension;
            }

            return Path.Combine(dir, filename);
        }
    }
}
