using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// A tracked articulated hand as the MRTK input system reports it to the app (the hand-tracking device played by a test):
    /// shown with its grab pointer, it pinches (index and thumb tips together) or opens at a point, and moves.
    /// </summary>
    internal sealed class SimulatedHand : IMixedRealityHand
    {
        MixedRealityPose _index, _thumb;
        bool _pinched;

        public SimulatedHand(Handedness handedness) => ControllerHandedness = handedness;

        public bool Enabled { get; set; } = true;
        public TrackingState TrackingState => TrackingState.Tracked;
        public Handedness ControllerHandedness { get; }
        public IMixedRealityInputSource InputSource { get; private set; }
        public IMixedRealityControllerVisualizer Visualizer => null;
        public bool IsPositionAvailable => true;
        public bool IsPositionApproximate => false;
        public bool IsRotationAvailable => true;
        public Vector3 AngularVelocity => Vector3.zero;
        public Vector3 Velocity => Vector3.zero;
        public bool IsInPointingPose => false;
        public Vector3 Position { get; private set; }

        /// <summary>The thumb's joints at the thumb tip, the others at the index finger's tip.</summary>
        public bool TryGetJoint(TrackedHandJoint joint, out MixedRealityPose pose)
        {
            pose = joint.ToString().StartsWith("Thumb") ? _thumb : _index;
            return true;
        }

        /// <summary>The hand comes into view, open at the point.</summary>
        public void Show(Vector3 at)
        {
            var pointer = new GameObject(ControllerHandedness + " grab pointer").AddComponent<SpherePointer>();
            pointer.Controller = this;
            InputSource = CoreServices.InputSystem.RequestNewGenericInputSource(ControllerHandedness + " hand", new IMixedRealityPointer[] { pointer }, InputSourceType.Hand);
            MoveTo(at);
            CoreServices.InputSystem.RaiseSourceDetected(InputSource, this);
        }

        /// <summary>The finger touches the object (the input system's focus is on it, as the hand's near pointer finds it).</summary>
        public void Touch(GameObject target)
        {
            ((FocusProvider)CoreServices.InputSystem.FocusProvider).SetFocus(InputSource.Pointers[0], target);
            CoreServices.InputSystem.RaiseOnTouchStarted(InputSource, this, ControllerHandedness, target.transform.position);
            CoreServices.InputSystem.RaiseOnTouchCompleted(InputSource, this, ControllerHandedness, target.transform.position);
            ((FocusProvider)CoreServices.InputSystem.FocusProvider).SetFocus(InputSource.Pointers[0], null);
        }

        public void Hide() => CoreServices.InputSystem.RaiseSourceLost(InputSource, this);

        /// <summary>Index and thumb tips meet at the hand's point.</summary>
        public void Pinch() => Set(true, Position);

        public void Open() => Set(false, Position);

        public void MoveTo(Vector3 at) => Set(_pinched, at);

        void Set(bool pinched, Vector3 at)
        {
            _pinched = pinched;
            Position = at;
            var gap = pinched ? Vector3.zero : new Vector3(0.05f, 0, 0);
            _index = new MixedRealityPose(at + gap, Quaternion.identity);
            _thumb = new MixedRealityPose(at - gap, Quaternion.identity);
        }
    }
}
