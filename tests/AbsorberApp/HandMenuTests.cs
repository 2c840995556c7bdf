using System.Collections.Generic;
using _Absorber.Core.Managers.Scene;
using _Absorber.MRTK2App.Interactables.Utility;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberApp
{
    [Collection(EngineCollection.Name)]
    public class HandMenuTests
    {
        // A tracked hand as the input system reports it: only its palm pose is known.
        private sealed class PalmHand : IMixedRealityHand
        {
            public Quaternion Palm = Quaternion.identity;
            public PalmHand(Handedness handedness, IMixedRealityInputSource source) { ControllerHandedness = handedness; InputSource = source; }
            public bool TryGetJoint(TrackedHandJoint joint, out MixedRealityPose pose)
            {
                pose = new MixedRealityPose(Vector3.zero, Palm);
                return joint == TrackedHandJoint.Palm;
            }
            public bool Enabled { get; set; } = true;
            public TrackingState TrackingState => TrackingState.Tracked;
            public Handedness ControllerHandedness { get; }
            public IMixedRealityInputSource InputSource { get; }
            public IMixedRealityControllerVisualizer Visualizer => null;
            public bool IsPositionAvailable => true;
            public bool IsPositionApproximate => false;
            public bool IsRotationAvailable => true;
            public Vector3 AngularVelocity => Vector3.zero;
            public Vector3 Velocity => Vector3.zero;
            public bool IsInPointingPose => false;
        }

        // 015 palm-up hand menu: with either hand allowed, the menu shows while a palm of the tracked
        // dominant hand (GodHandManager) is turned to the activation angle, and hides when it turns away.
        [Fact]
        public void TheHandMenuShowsWhileTheDominantHandsPalmIsTurnedUp()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                SceneState.IsSceneLoaded = true;
                try
                {
                    var profile = ScriptableObject.CreateInstance<MixedRealityToolkitConfigurationProfile>();
                    profile.IsInputSystemEnabled = true;
                    TestScene.Field(profile, "inputSystemProfile", ScriptableObject.CreateInstance<MixedRealityInputSystemProfile>());
                    var toolkit = TestScene.Inactive("MixedRealityToolkit");
                    TestScene.Field(toolkit.AddComponent<MixedRealityToolkit>(), "activeProfile", profile);
                    toolkit.SetActive(true);
                    var hands = TestScene.Inactive("Hands");
                    hands.AddComponent<GodHandManager>();
                    hands.SetActive(true);

                    var content = new GameObject("HandMenu");
                    content.transform.localPosition = new Vector3(0.1f, 0f, 0f);
                    var settings = new GameObject("Settings");
                    var menu = TestScene.Inactive("HandMenuTracker");
                    var tracker = menu.AddComponent<HandRotationTracker>();
                    TestScene.Field(tracker, "handler", menu.AddComponent<SolverHandler>());
                    TestScene.Field(tracker, "godModeContent", content);
                    TestScene.Field(tracker, "settings", settings);
                    TestScene.Field(tracker, "subMenus", new List<GameObject> { content });
                    TestScene.Field(tracker, "xActivationRotation", 60f);
                    TestScene.Field(tracker, "handedness", Handedness.Both);
                    menu.SetActive(true);
                    scene.Frames(1);

                    var input = CoreServices.InputSystem;
                    var right = new PalmHand(Handedness.Right, input.RequestNewGenericInputSource("Right Hand"));
                    right.Palm = Quaternion.Euler(70f, 0f, 0f);
                    input.RaiseSourceDetected(right.InputSource, right);
                    tracker.OnFirstHandDetected();
                    scene.Frames(2);
                    Assert.True(content.activeSelf);
                    // Not tracked by the left hand's solver: the menu sits on the right-hand side.
                    Assert.Equal(-0.1f, content.transform.localPosition.x, 4);

                    right.Palm = Quaternion.Euler(0f, 0f, 0f);
                    scene.Frames(2);
                    Assert.False(content.activeSelf);

                    tracker.OnLastHandDetected();
                    right.Palm = Quaternion.Euler(70f, 0f, 0f);
                    scene.Frames(2);
                    Assert.False(content.activeSelf);
                }
                finally
                {
                    SceneState.IsSceneLoaded = false;
                }
            });
        }
    }
}
