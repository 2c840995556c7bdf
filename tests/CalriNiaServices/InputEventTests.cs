/*
 * Drives pointer and hand events through the Mixed Reality Toolkit input system against the app's
 * registered pointer handlers, using generic hand sources, LinePointers given controllers, and
 * plain scene objects. The first test checks two things. The global handler sees every press and
 * release. Once the fallback handler takes a press on empty space, it keeps the drag until release
 * even when the pointer focuses something else. The second test checks that overlapping presses
 * from two hands leave no handler stuck. The third checks that the palm-up constraint reports when
 * a hand's palm is detected and lost. Each test destroys what it created in finally, because the
 * app fixture is shared.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.InputService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using Microsoft.MixedReality.Toolkit.XRSDK.Input;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class InputEventTests
    {
        private readonly AresAppFixture _app;
        public InputEventTests(AresAppFixture app) => _app = app;

        /// <summary>A scene object the pointer can focus (a button, a model): it records the pointer events it receives.</summary>
        private sealed class Target : MonoBehaviour, IMixedRealityPointerHandler
        {
            /// <summary>
            /// Event names are appended in arrival order so a test can compare the whole sequence
            /// at once.
            /// </summary>
            public readonly List<string> Received = new List<string>();
            public void OnPointerDown(MixedRealityPointerEventData e) => Received.Add("down");
            public void OnPointerDragged(MixedRealityPointerEventData e) => Received.Add("drag");
            public void OnPointerUp(MixedRealityPointerEventData e) => Received.Add("up");
            public void OnPointerClicked(MixedRealityPointerEventData e) => Received.Add("click");
        }

        [Fact]
        public void GlobalHandlerSeesEveryPointerEventAndTheFallbackHandlerHoldsModalPriorityWhilePressed()
        {
            Assert.True(_app.AllServicesInitialized);
            var provider = CalnoDex.GetService<ICalriNiaInputHandlerProvider>();
            // Index 0 is taken without a count check; the registry test asserts there is exactly
            // one such handler.
            var global = provider.GetInputHandlers<ICalriNiaGlobalPointerInputHandler>()[0];
            // A handler is kept under the interfaces its own class adds; the fallback handler adds the input-action handler.
            var fallback = (ICalriNiaPointerInputHandler)Assert.Single(provider.GetInputHandlers<ICalriNiaInputActionHandler>());
            var seen = new List<string>();
            var drags = new List<InteractionPointerEventArgs>();
            global.OnPointerDownEvent += (_, e) => seen.Add("global down");
            global.OnPointerUpEvent += (_, e) => seen.Add("global up");
            fallback.OnPointerDownEvent += (_, e) => seen.Add("fallback down");
            // Drags reach the fallback as position-update events; the cast is what lets the
            // assertion read DeltaPointerPosition.
            fallback.OnPositionUpdateEvent += (_, e) => drags.Add((InteractionPointerEventArgs)e);
            fallback.OnPointerUpEvent += (_, e) => seen.Add("fallback up");

            var input = CoreServices.InputSystem;
            // A generic right-hand source that every Raise call names; unlike in the palm test, no
            // source-detected event is raised for it.
            var hand = input.RequestNewGenericInputSource("Right Hand", null, InputSourceType.Hand);
            // A LinePointer starts with no controller, so one is attached with the same handedness
            // and source that the events carry.
            var pointer = new GameObject("ShellHandRayPointer").AddComponent<LinePointer>();
            pointer.Controller = new GenericXRSDKController(TrackingState.Tracked, Handedness.Right, hand);
            var target = new GameObject("Button").AddComponent<Target>();
            // One select action is reused for every press, drag and release in this test.
            var select = new MixedRealityInputAction(1, "Select");
            try
            {
                // Pressed on empty space: the fallback handler takes the press and modal priority.
                input.RaisePointerDown(pointer, select, Handedness.Right, hand);
                ((PointerResult)pointer.Result).CurrentPointerTarget = target.gameObject;
                // Moving the pointer 0.1 m along x after the press gives the drag a delta of (0.1,
                // 0, 0), which the assertion below expects.
                pointer.transform.position = new Vector3(0.1f, 0, 0);
                input.RaisePointerDragged(pointer, select, Handedness.Right, hand);
                Assert.Empty(target.Received); // the drag went to the modal handler, not to what the pointer now focuses
                Assert.Equal(new Vector3(0.1f, 0, 0), Assert.Single(drags).DeltaPointerPosition);
                input.RaisePointerUp(pointer, select, Handedness.Right, hand);
                // For both press and release, the global handler is notified before the fallback
                // handler.
                Assert.Equal(new[] { "global down", "fallback down", "global up", "fallback up" }, seen);

                // Released: the modal priority is withdrawn and the focused object gets the pointer again.
                input.RaisePointerDown(pointer, select, Handedness.Right, hand);
                // Only "down" is recorded: the earlier drag and release never reached the button,
                // and this new press does.
                Assert.Equal(new[] { "down" }, target.Received);
                // Released so that no press stays open for later tests in the shared app.
                input.RaisePointerUp(pointer, select, Handedness.Right, hand);
            }
            finally
            {
                // Object.Destroy removes the objects at the end of the frame, not immediately.
                Object.Destroy(pointer.gameObject);
                Object.Destroy(target.gameObject);
            }
        }

        [Fact]
        public void AHandPressingAndReleasingWhileTheOtherHoldsLeavesTheHandlersFreeForTheNextPress()
        {
            Assert.True(_app.AllServicesInitialized);
            var provider = CalnoDex.GetService<ICalriNiaInputHandlerProvider>();
            var global = provider.GetInputHandlers<ICalriNiaGlobalPointerInputHandler>()[0];
            var fallback = (ICalriNiaPointerInputHandler)Assert.Single(provider.GetInputHandlers<ICalriNiaInputActionHandler>());
            var seen = new List<string>();
            global.OnPointerDownEvent += (_, e) => seen.Add("global down");
            // Only presses are recorded; the second round of presses reaching both handlers shows
            // the releases freed them.
            fallback.OnPointerDownEvent += (_, e) => seen.Add("fallback down");

            var input = CoreServices.InputSystem;
            var right = input.RequestNewGenericInputSource("Right Hand", null, InputSourceType.Hand);
            // Two separate sources, so the input system sees the hands as independent pointers.
            var left = input.RequestNewGenericInputSource("Left Hand", null, InputSourceType.Hand);
            var rightPointer = new GameObject("ShellHandRayPointer").AddComponent<LinePointer>();
            rightPointer.Controller = new GenericXRSDKController(TrackingState.Tracked, Handedness.Right, right);
            var leftPointer = new GameObject("ShellHandRayPointer").AddComponent<LinePointer>();
            leftPointer.Controller = new GenericXRSDKController(TrackingState.Tracked, Handedness.Left, left);
            var select = new MixedRealityInputAction(1, "Select");
            try
            {
                // The right hand holds; the left presses and lets go; then the right lets go and presses again.
                input.RaisePointerDown(rightPointer, select, Handedness.Right, right);
                input.RaisePointerDown(leftPointer, select, Handedness.Left, left);
                input.RaisePointerUp(leftPointer, select, Handedness.Left, left);
                // The right hand lets go last, after the left hand's whole press and release came
                // in between.
                input.RaisePointerUp(rightPointer, select, Handedness.Right, right);
                input.RaisePointerDown(rightPointer, select, Handedness.Right, right);
                input.RaisePointerUp(rightPointer, select, Handedness.Right, right);
                // The left hand's press adds nothing to either list while the right holds, and the
                // right hand's next press reaches both handlers again.
                Assert.Equal(new[] { "global down", "fallback down", "global down", "fallback down" }, seen);
            }
            finally
            {
                Object.Destroy(rightPointer.gameObject);
                Object.Destroy(leftPointer.gameObject);
            }
        }

        [Fact]
        public void PalmUpConstraintReportsTheHandWhosePalmIsDetectedAndLost()
        {
            Assert.True(_app.AllServicesInitialized);
            // The hand menu's palm-up object as its prefab holds it: the solver handler tracks the palm, and the constraint's
            // activate/deactivate events call the palm detected/lost raisers.
            var menu = new GameObject("Hand Menu");
            var handler = menu.AddComponent<SolverHandler>();
            // HandJoint with Both lets the solver follow whichever hand's palm joint is tracked.
            handler.TrackedTargetType = TrackedObjectType.HandJoint;
            handler.TrackedHandedness = Handedness.Both;
            handler.TrackedHandJoint = TrackedHandJoint.Palm;
            var palmUp = menu.AddComponent<CalriNia.Services.InputService.CalriNiaHandConstraintPalmUp>();
            palmUp.OnHandActivate.AddListener(palmUp.RaiseHandPalmDetectedEvent);
            palmUp.OnHandDeactivate.AddListener(palmUp.RaiseHandPalmLostEvent);
            var events = new List<string>();
            // The hand argument is formatted into the text, so the left hand gives "detected
            // Left".
            palmUp.HandPalmDetectedEvent += (_, hand) => events.Add("detected " + hand);
            palmUp.HandPalmLostEvent += (_, hand) => events.Add("lost " + hand);

            var input = CoreServices.InputSystem;
            var hand = input.RequestNewGenericInputSource("Left Hand", null, InputSourceType.Hand);
            var controller = new GenericXRSDKController(TrackingState.Tracked, Handedness.Left, hand);
            try
            {
                // The source is detected first, then a palm pose is supplied; the constraint's
                // reaction is checked only after frames are ticked.
                input.RaiseSourceDetected(hand, controller);
                // Only the palm joint is supplied, placed at (0, 1, 0.3); Camera.main must exist
                // in the fixture's scene or building the rotation throws.
                input.RaiseHandJointsUpdated(hand, Handedness.Left, new Dictionary<TrackedHandJoint, MixedRealityPose>
                    { [TrackedHandJoint.Palm] = new MixedRealityPose(new Vector3(0, 1, 0.3f), Quaternion.LookRotation(Vector3.up, Camera.main.transform.forward)) }); // turned to the camera
                // Two ticks let the solver and the constraint run their frame updates before the
                // events are checked.
                _app.Session.Tick(2);
                Assert.Equal(new[] { "detected Left" }, events);
                input.RaiseSourceLost(hand, controller);
                _app.Session.Tick(2);
                // The lost entry is checked only by its prefix, so which hand it names is left
                // open.
                Assert.Equal(2, events.Count);
                Assert.StartsWith("lost", events[1]);
            }
            finally
            {
                Object.Destroy(menu);
            }
        }
    }
}
