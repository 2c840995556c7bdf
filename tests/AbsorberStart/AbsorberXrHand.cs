using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>A right hand as the headset's hand tracking reports it to the MRTK input system: its palm and finger joints.</summary>
    internal sealed class XrHand : IMixedRealityHand
    {
        readonly Dictionary<TrackedHandJoint, MixedRealityPose> _joints = new();

        XrHand(IMixedRealityInputSource source) => InputSource = source;

        /// <summary>The hand comes into view with its palm turned up by the angle (60 degrees opens the hand menu).</summary>
        public static XrHand Raise(float palmAngle)
        {
            var input = CoreServices.InputSystem;
            var hand = new XrHand(input.RequestNewGenericInputSource("Right Hand", sourceType: InputSourceType.Hand));
            input.RaiseSourceDetected(hand.InputSource, hand);
            hand.Turn(palmAngle);
            return hand;
        }

        /// <summary>Turns the palm and reports the joints.</summary>
        public void Turn(float palmAngle)
        {
            _joints[TrackedHandJoint.Palm] = new MixedRealityPose(Vector3.zero, Quaternion.Euler(palmAngle, 0f, 0f));
            Report();
        }

        /// <summary>The advance gesture: thumb, index and little finger straight, middle and ring fingers curled.</summary>
        public void AdvanceGesture()
        {
            Finger(TrackedHandJoint.ThumbMetacarpalJoint, TrackedHandJoint.ThumbProximalJoint, TrackedHandJoint.ThumbTip, curled: false);
            Finger(TrackedHandJoint.IndexMetacarpal, TrackedHandJoint.IndexKnuckle, TrackedHandJoint.IndexTip, curled: false);
            Finger(TrackedHandJoint.MiddleMetacarpal, TrackedHandJoint.MiddleKnuckle, TrackedHandJoint.MiddleTip, curled: true);
            Finger(TrackedHandJoint.RingMetacarpal, TrackedHandJoint.RingKnuckle, TrackedHandJoint.RingTip, curled: true);
            Finger(TrackedHandJoint.PinkyMetacarpal, TrackedHandJoint.PinkyKnuckle, TrackedHandJoint.PinkyTip, curled: false);
            Report();
        }

        void Finger(TrackedHandJoint bone, TrackedHandJoint knuckle, TrackedHandJoint tip, bool curled)
        {
            _joints[bone] = new MixedRealityPose(Vector3.zero, Quaternion.identity);
            _joints[knuckle] = new MixedRealityPose(new Vector3(0f, 0f, 0.03f), Quaternion.identity);
            _joints[tip] = new MixedRealityPose(new Vector3(0f, 0f, curled ? 0.01f : 0.08f), Quaternion.identity);
        }

        void Report() => CoreServices.InputSystem.RaiseHandJointsUpdated(InputSource, Handedness.Right, new Dictionary<TrackedHandJoint, MixedRealityPose>(_joints));

        /// <summary>A press of the MRTK button of that path under the object.</summary>
        public static void Press(GameObject under, string path)
        {
            var button = under.transform.Find(path)?.GetComponent<Interactable>();
            Assert.True(button != null, "no button " + path);
            button.TriggerOnClick();
        }

        public bool TryGetJoint(TrackedHandJoint joint, out MixedRealityPose pose) => _joints.TryGetValue(joint, out pose);
        public bool Enabled { get; set; } = true;
        public TrackingState TrackingState => TrackingState.Tracked;
        public Handedness ControllerHandedness => Handedness.Right;
        public IMixedRealityInputSource InputSource { get; }
        public IMixedRealityControllerVisualizer Visualizer => null;
        public bool IsPositionAvailable => true;
        public bool IsPositionApproximate => false;
        public bool IsRotationAvailable => true;
        public Vector3 AngularVelocity => Vector3.zero;
        public Vector3 Velocity => Vector3.zero;
        public bool IsInPointingPose => false;
    }
}
