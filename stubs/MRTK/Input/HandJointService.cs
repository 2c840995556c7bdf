// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.HandJointService: keeps one transform per requested hand joint and moves it to
// the joint poses raised through the input system (the host or a test raises them).
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class HandJointService : BaseInputDeviceManager, IMixedRealityHandJointService, IMixedRealityHandJointHandler, IMixedRealitySourceStateHandler
    {
        private readonly Dictionary<(TrackedHandJoint, Handedness), Transform> jointTransforms = new Dictionary<(TrackedHandJoint, Handedness), Transform>();
        private readonly Dictionary<Handedness, IDictionary<TrackedHandJoint, MixedRealityPose>> lastPoses = new Dictionary<Handedness, IDictionary<TrackedHandJoint, MixedRealityPose>>();
        private GameObject root;

        public HandJointService(IMixedRealityInputSystem inputSystem, string name = null, uint priority = DefaultPriority, BaseMixedRealityProfile profile = null)
            : base(inputSystem, name ?? "Hand Joint Service", priority, profile)
        {
        }

        public override void Enable()
        {
            base.Enable();
            Service?.RegisterHandler<IMixedRealityHandJointHandler>(this);
            Service?.RegisterHandler<IMixedRealitySourceStateHandler>(this);
        }

        public override void Disable()
        {
            Service?.UnregisterHandler<IMixedRealityHandJointHandler>(this);
            Service?.UnregisterHandler<IMixedRealitySourceStateHandler>(this);
            base.Disable();
        }

        public Transform RequestJointTransform(TrackedHandJoint joint, Handedness handedness)
        {
            if (jointTransforms.TryGetValue((joint, handedness), out Transform existing) && existing != null)
            {
                return existing;
            }

            if (root == null)
            {
                root = new GameObject("HandJointService");
            }

            var go = new GameObject($"{handedness} {joint} Proxy Transform");
            go.transform.SetParent(root.transform, false);
            jointTransforms[(joint, handedness)] = go.transform;
            if (lastPoses.TryGetValue(handedness, out var poses) && poses.TryGetValue(joint, out MixedRealityPose pose))
            {
                go.transform.position = pose.Position;
                go.transform.rotation = pose.Rotation;
            }

            return go.transform;
        }

        /// <summary>
        /// A hand counts as tracked once joint poses for it arrive, until its source is lost; MRTK
        /// counts it from source detection instead.
        /// </summary>
        public bool IsHandTracked(Handedness handedness) => lastPoses.ContainsKey(handedness);

        public void OnHandJointsUpdated(InputEventData<IDictionary<TrackedHandJoint, MixedRealityPose>> eventData)
        {
            if (eventData?.InputData == null)
            {
                return;
            }

            lastPoses[eventData.Handedness] = new Dictionary<TrackedHandJoint, MixedRealityPose>(eventData.InputData);
            // Proxy transforms move only when a joint event arrives; MRTK's service refreshes them
            // each frame by reading the hands' joint poses.
            foreach (var entry in jointTransforms)
            {
                if (entry.Key.Item2 == eventData.Handedness && entry.Value != null && eventData.InputData.TryGetValue(entry.Key.Item1, out MixedRealityPose pose))
                {
                    entry.Value.position = pose.Position;
                    entry.Value.rotation = pose.Rotation;
                }
            }
        }

        /// <summary>
        /// Empty here; MRTK records the detected hand at this point.
        /// </summary>
        public void OnSourceDetected(SourceStateEventData eventData)
        {
        }

        public void OnSourceLost(SourceStateEventData eventData)
        {
            Handedness hand = eventData?.Controller?.ControllerHandedness ?? Handedness.None;
            if (hand != Handedness.None)
            {
                lastPoses.Remove(hand);
            }
        }

        public override void Destroy()
        {
            if (root != null)
            {
                Object.Destroy(root);
                root = null;
            }

            jointTransforms.Clear();
            base.Destroy();
        }
    }
}
