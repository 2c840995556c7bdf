/*
 * Drives the tools window's hand capture, collision and object animation panels inside the shared
 * running app, with a simulated right hand and an imported model as input. Each test opens a panel
 * through HandMenuBar, reaches private controls by reflection, clicks them through the session and
 * checks the mediators' state. All run in one app instance, so each finally block closes the tools
 * and undoes what the test added (snapshots, collision visual, models) before the next test.
 * AnimatedGltf extends the shared pump glTF with two translation animations for the
 * animation-panel tests.
 */
using System;
using System.Linq;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Runtime.Systems.ObjectAnimation;
using CalriNia.ARES.Systems.CollisionTools;
using CalriNia.ARES.Systems.HandToolVisualizer;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.ARES.Systems.Tools.ObjectAnimation;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.VeldeLin.Utilities.Enums;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Newtonsoft.Json.Linq;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Ares
{
    /// <summary>
    /// The tools window's hand tools, each opened from its tab: the hand capture panel captures the tracked hand's rigged model (the
    /// MRTK profile's hand visualizer) into the space when its drop-down names that hand (a snapshot's hover UI deletes it), the collision panel's outline
    /// toggle switches the tracked hand's outline on and off and its hand rejection, on for the chosen hand, finds that hand touching an
    /// imported model's face, and the object animation panel shows its empty state with no animated object in the space and plays an
    /// imported model's animations.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class HandToolPanelsTests
    {
        private readonly AresAppFixture _app;
        public HandToolPanelsTests(AresAppFixture app) => _app = app;

        /// <summary>
        /// Reads a private instance field by name through reflection; GetField searches only the
        /// runtime type, so a private field declared in a base class is not found and the call
        /// throws NullReferenceException, and a wrong T throws InvalidCastException.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);

        [Fact]
        public void TheCaptureButtonSnapshotsTheTrackedHandIntoTheSpaceUpToFiveAndNotTheUntrackedOneAndASnapshotsHoverUiDeletesIt()
        {
            Assert.True(_app.AllServicesInitialized);
            var mediator = _app.Session.SceneComponent<HandCapturePanelGUIMediator>();
            var toast = Object.FindObjectOfType<HudNotification>().ToastMessageWorldspace;
            var hand = new RightHand(_app);
            try
            {
                _app.Session.WithoutExceptions(() =>
                {
                    // The tracked hand's model joins the hand capture as it starts.
                    Assert.True(_app.Session.TickUntil(() => mediator.ActiveRiggedHandObjects.Count > 0, 2));
                    // Only the right hand is simulated, so exactly one rigged model is expected,
                    // and it must be the right one.
                    var rigged = Assert.Single(mediator.ActiveRiggedHandObjects);
                    Assert.Equal(Handedness.Right, rigged.GetHandedness);
                    HandMenuBar.OpenTool(_app, ContentCreationMode.HandCapture);
                    var panel = Object.FindObjectOfType<HandCapturePanelGUIElement>();
                    var hands = Field<CanvasRegularDropDown>(panel, "_selectHandDropDown");
                    var capture = Field<Interactable>(panel, "_handCaptureButton");
                    // Every capture clicks and then advances 14 frames of 0.25 s (t runs 0, 0.25 …
                    // 3.25), 3.5 s in all, so the 3 s count-down has run out before the next
                    // assertion.
                    void Capture()
                    {
                        _app.Session.Click(capture);
                        // The count-down (3 s), in frames of a quarter of a second.
                        for (var t = 0f; t < 3.5f; t += 0.25f) Engine.Tick(0.25f);
                    }

                    // The left hand is not simulated, so capturing it only raises the toast and
                    // adds no snapshot.
                    HandMenuBar.Choose(_app, hands, "Left hand");
                    Capture();
                    Assert.Equal("The chosen hand is not tracked", toast.CurrentMessage);
                    Assert.Empty(mediator.HandSnapshotList);

                    HandMenuBar.Choose(_app, hands, "Right hand");
                    // Five captures of the tracked hand give names numbered in capture order, from
                    // "Right 1" to "Right 5".
                    for (var i = 0; i < 5; i++) Capture();
                    Assert.Equal(new[] { "Right 1", "Right 2", "Right 3", "Right 4", "Right 5" }, mediator.HandSnapshotList.Select(s => s.name));
                    var tree = CalnoDex.GetService<IHierarchyService>().SpaceRootTree;
                    // Each under the space's hand captures, in the space's tree (the hierarchy window's list).
                    Assert.All(mediator.HandSnapshotList, s =>
                    {
                        Assert.Same(CalnoDex.AppWorldService.HandCaptureRoot.transform, s.transform.parent);
                        Assert.Equal(HierarchyTreeElementType.HandSnapshot, tree.GetHierarchyNode(s.transform)?.HierarchyTreeElementType);
                    });

                    // A sixth capture is refused at the limit, and the list keeps its five
                    // snapshots.
                    Capture();
                    Assert.Equal("Only 5 hand captures are allowed", toast.CurrentMessage);
                    Assert.Equal(5, mediator.HandSnapshotList.Count);

                    // Hovered, a snapshot shows its delete button; pressed, the snapshot is gone.
                    var deleted = mediator.HandSnapshotList[0].transform;
                    hand.Hover(deleted.gameObject);
                    _app.Session.Click(Field<Interactable>(deleted.GetComponentInChildren<HandSnapshotUi>(), "_deleteButton"));
                    // The names of the remaining snapshots stay as they were, so a new capture is
                    // not guaranteed to reuse "Right 1".
                    Assert.Equal(new[] { "Right 2", "Right 3", "Right 4", "Right 5" }, mediator.HandSnapshotList.Select(s => s.name));
                    Assert.Null(CalnoDex.AppWorldService.HandCaptureRoot.transform.Find("Right 1"));
                    Assert.Null(tree.GetHierarchyNode(deleted));
                });
            }
            finally
            {
                // Disposing the simulated hand comes first, so its rigged model leaves the list.
                // Removing the snapshots in a frame leaves the shared app with none for the next
                // test.
                hand.Dispose();
                HandMenuBar.CloseTools(_app);
                _app.Session.InFrame(() => mediator.RemoveAllHandSnapshots());
            }
            // Outside the try, so it runs only when the body passed; no rigged hand may remain
            // once the simulated hand is gone.
            Assert.Empty(mediator.ActiveRiggedHandObjects);
        }

        [Fact]
        public void TheCollisionPanelsOutlineToggleSwitchesTheTrackedHandsOutline()
        {
            Assert.True(_app.AllServicesInitialized);
            var collision = _app.Session.Container.Resolve<MeshCollisionVisualMediator>();
            var hands = _app.Session.SceneComponent<HandCapturePanelGUIMediator>();
            var hand = new RightHand(_app);
            try
            {
                _app.Session.WithoutExceptions(() =>
                {
                    Assert.True(_app.Session.TickUntil(() => hands.ActiveRiggedHandObjects.Count > 0, 2));
                    var rigged = Assert.Single(hands.ActiveRiggedHandObjects);
                    // The outline starts off, so the first click is what turns it on.
                    Assert.False(rigged.OutlineComponent.enabled);
                    HandMenuBar.OpenTool(_app, ContentCreationMode.Collision);
                    // The toggle is found by its child object's name here, not through a private
                    // field.
                    var toggle = Object.FindObjectOfType<HandCollisionPanelGUIElement>().transform.Find("_handOutlineToggle").GetComponent<Interactable>();
                    _app.Session.Click(toggle);
                    Assert.Equal(CollisionVisualType.Outline, collision.CurrentHandCollisionVisualType);
                    // The outline: its back only, red.
                    Assert.True(rigged.OutlineComponent.enabled);
                    Assert.Equal((false, true, Color.red), (rigged.OutlineComponent.FrontParameters.Enabled, rigged.OutlineComponent.BackParameters.Enabled, rigged.OutlineComponent.BackParameters.Color));
                    // A second click returns to the standard visual, turns the outline off and
                    // gives the skinned mesh back the mediator's default material.
                    _app.Session.Click(toggle);
                    Assert.Equal(CollisionVisualType.Standard, collision.CurrentHandCollisionVisualType);
                    Assert.False(rigged.OutlineComponent.enabled);
                    Assert.Same(collision.DefaultMaterial, rigged.SkinnedMeshRenderer.sharedMaterial);
                });
            }
            finally
            {
                hand.Dispose();
                HandMenuBar.CloseTools(_app);
            }
        }

        [Fact]
        public void TheCollisionPanelsHandRejectionDetectsTheChosenHandTouchingAnImportedModel()
        {
            Assert.True(_app.AllServicesInitialized);
            var rejection = _app.Session.Container.Resolve<HandRejectionMediator>();
            var collision = _app.Session.Container.Resolve<MeshCollisionVisualMediator>();
            var hands = _app.Session.SceneComponent<HandCapturePanelGUIMediator>();
            // The cover's renderer bounds are in world space, which is what lets the hand be
            // placed against its top face.
            Bounds cover = ImportedModel.Pump(_app).Part("Cover").ModelNode.GetComponent<Renderer>().bounds;
            var hand = new RightHand(_app);
            try
            {
                _app.Session.WithoutExceptions(() =>
                {
                    Assert.True(_app.Session.TickUntil(() => hands.ActiveRiggedHandObjects.Count > 0, 2));
                    var rigged = Assert.Single(hands.ActiveRiggedHandObjects);
                    HandMenuBar.OpenTool(_app, ContentCreationMode.Collision);
                    var panel = Object.FindObjectOfType<HandCollisionPanelGUIElement>();
                    _app.Session.Click(Field<CalriNiaAction>(panel, "_handRejectionToggle"));
                    Assert.True(rejection.IsEnable);
                    // Choosing the left hand is checked first, so that the later right-hand choice
                    // shows that the buttons switch between hands and do not only set a value
                    // once.
                    _app.Session.Click(Field<CalriNiaAction>(panel, "_handRejectionLeftHandButton"));
                    Assert.Equal((Handedness.Left, CollisionVisualType.HandRejection_LeftHand), (rejection.CurrentHandedness, collision.CurrentHandCollisionVisualType));
                    _app.Session.Click(Field<CalriNiaAction>(panel, "_handRejectionRightHandButton"));
                    Assert.Equal(Handedness.Right, rejection.CurrentHandedness);
                    Assert.True(Field<GameObject>(panel, "_handRejectionRightHandSelected").activeSelf);

                    // The index tip, turned as a tracked joint is (one at identity counts as untracked), 2 cm above the cover's top face, on it, then 30 cm above it.
                    var top = cover.center + new Vector3(0, cover.extents.y, 0);
                    var visualizer = rigged.AresRiggedHandVisualizer;
                    var turned = Quaternion.Euler(0, 30, 0);
                    hand.PointAt(top + new Vector3(0, 0.02f, 0), () => true, turned);
                    // At 2 cm above the face no collision may be reported within half a second;
                    // Assert.False needs the wait to end without one.
                    Assert.False(_app.Session.TickUntil(() => visualizer.IsCollided, 0.5));
                    hand.PointAt(top, () => visualizer.IsCollided, turned);
                    Assert.True(rigged.OutlineComponent.enabled);
                    // A touch turns on the outline with a cyan front colour, unlike the red
                    // back-only outline of the outline toggle.
                    Assert.Equal(Color.cyan, rigged.OutlineComponent.FrontParameters.Color);
                    // Raised 30 cm, the hand must lose the collision, and with it the outline.
                    hand.PointAt(top + new Vector3(0, 0.3f, 0), () => !visualizer.IsCollided, turned);
                    Assert.False(rigged.OutlineComponent.enabled);
                });
            }
            finally
            {
                hand.Dispose();
                // Hand rejection leaves the collision visual in its hand-rejection mode, so it is
                // set back to Standard within a frame for the tests that follow.
                _app.Session.InFrame(() => collision.SetCollisionVisual(CollisionVisualType.Standard, true));
                HandMenuBar.CloseTools(_app);
            }
        }

        [Fact]
        public void TheObjectAnimationPanelShowsThatNoObjectIsAnimated()
        {
            Assert.True(_app.AllServicesInitialized);
            // The pump model has no animations, so the panel has nothing to list.
            ImportedModel.Pump(_app);
            try
            {
                HandMenuBar.OpenTool(_app, ContentCreationMode.ObjectAnimation);
                var panel = Object.FindObjectOfType<ObjectAnimationPanel>();
                // The overlay being active is what the empty state looks like.
                Assert.True(panel.transform.Find("NoAnimationsOverlay").gameObject.activeSelf);
                // The true argument also searches inactive children, so the drop-down is found
                // even where the overlay hides it.
                var objects = panel.GetComponentInChildren<CanvasRegularDropDown>(true);
                // With no animated object, the drop-down holds a single "---" placeholder item.
                Assert.Equal("---", Assert.Single(objects.RegularDropDownContainer.DropDownItems).Text);
            }
            finally
            {
                HandMenuBar.CloseTools(_app);
            }
        }

        [Fact]
        public void AnImportedModelsTwoAnimationsAreListedAndPlayedFromTheObjectAnimationPanel()
        {
            Assert.True(_app.AllServicesInitialized);
            // Imports the pump with the two extra animations under the name "animated", which
            // becomes the drop-down's only entry.
            var model = ImportedModel.Import(_app, "animated", AnimatedGltf());
            try
            {
                _app.Session.WithoutExceptions(() =>
                {
                    HandMenuBar.OpenTool(_app, ContentCreationMode.ObjectAnimation);
                    var panel = Object.FindObjectOfType<ObjectAnimationPanel>();
                    Assert.False(panel.transform.Find("NoAnimationsOverlay").gameObject.activeSelf);
                    var objects = panel.GetComponentInChildren<CanvasRegularDropDown>(true);
                    Assert.Equal("animated", Assert.Single(objects.RegularDropDownContainer.DropDownItems).Text);
                    AnimationListItemDataContainer[] Rows() => panel.GetComponentsInChildren<AnimationListItem>().Select(row => row.AnimationListItemDataContainer).ToArray();
                    // The rows follow the glTF's animation order, and each clip is 2 s long
                    // because its time input runs from 0 to 2.
                    Assert.Equal(new[] { ("Open", 2f), ("Close", 2f) }, Rows().Select(row => (row.AnimationClip.name, row.AnimationClip.length)));

                    var behaviour = _app.Session.Container.Resolve<ObjectAnimationsManager>().CurrentlyFocusedAnimationBehaviour;
                    var animation = behaviour.GetComponent<Animation>();
                    // The focused behaviour sits on the imported model's first root, where its
                    // Animation component is read.
                    Assert.Same(model.LocalModelData.Roots[0].gameObject, behaviour.gameObject);
                    _app.Session.Click(panel.transform.Find("PlayButton"));
                    // The condition is never true, so this only lets about half a second pass;
                    // after 0.5 s of a 2 s clip the normalised time is near 0.25, inside the
                    // 0.1–0.9 range.
                    _app.Session.TickUntil(() => false, 0.5);
                    Assert.True(animation.IsPlaying("Open"));
                    Assert.InRange(behaviour.currentNormalizedClipTimeNormalized, 0.1f, 0.9f);

                    // "Next clip" moves from "Open" to "Close", and the second row is the one
                    // highlighted.
                    _app.Session.Click(panel.transform.Find("PlayNextClipButton"));
                    _app.Session.Tick(2);
                    Assert.True(animation.IsPlaying("Close"));
                    Assert.Equal(new[] { false, true }, Rows().Select(row => row.IsHighlighted));

                    // Stop ends playback and sets the clip time back to 0.
                    _app.Session.Click(panel.transform.Find("StopButton"));
                    _app.Session.Tick(2);
                    Assert.False(animation.isPlaying);
                    Assert.Equal(0f, behaviour.currentNormalizedClipTimeNormalized);
                });
            }
            finally
            {
                HandMenuBar.CloseTools(_app);
                // The imported model is deleted in a frame so later tests see only the pump.
                _app.Session.InFrame(() => _app.Session.SceneComponent<SceneViewManager>().DeleteModel(model));
            }
        }

        /// <summary>
        /// The object animation panel is open while a model with animations comes in: its object drop-down is filled again, and
        /// picking the model there runs the choice once.
        /// </summary>
        [Fact]
        public void PickingAnObjectInTheRefilledObjectDropDownRunsTheChoiceOnce()
        {
            Assert.True(_app.AllServicesInitialized);
            HandMenuBar.OpenTool(_app, ContentCreationMode.ObjectAnimation);
            var objects = Object.FindObjectOfType<ObjectAnimationPanel>().GetComponentInChildren<CanvasRegularDropDown>(true);
            // Counts how many times the selection event fires.
            var chosen = 0;
            void OnChosen(DropDownItemContainer item, int index) => chosen++;
            // The handler is subscribed before the import, so refilling the drop-down while the
            // panel is open happens under the count too.
            objects.OnDropDownListItemSelected += OnChosen;
            var model = ImportedModel.Import(_app, "animated", AnimatedGltf());
            try
            {
                // Waits up to the limit for the refill to leave "animated" as the only entry.
                Assert.True(_app.Session.TickUntil(() => objects.RegularDropDownContainer.DropDownItems.Single().Text == "animated", 5));
                HandMenuBar.Choose(_app, objects, "animated");
                // Exactly one call: the refill must not have added a second subscription of the
                // panel's own choice handling, which would fire twice.
                Assert.Equal(1, chosen);
            }
            finally
            {
                // Unsubscribing here leaves the shared drop-down without this test's handler.
                objects.OnDropDownListItemSelected -= OnChosen;
                HandMenuBar.CloseTools(_app);
                _app.Session.InFrame(() => _app.Session.SceneComponent<SceneViewManager>().DeleteModel(model));
            }
        }

        /// <summary>The pump of the tests with two animations of its cover, of 2 s each: "Open" lifts it by a metre, "Close" lowers it.</summary>
        private static string AnimatedGltf()
        {
            // Builds on the pump glTF and only appends to it, so the existing indices stay valid.
            var gltf = JObject.Parse(ImportedModel.Gltf());
            // Fourteen floats: two key times, 0 and 2 s, then two translations for "Open", (1,0,0)
            // to (1,1,0), then two for "Close", (1,1,0) to (1,0,0).
            var data = new float[] { 0, 2, 1, 0, 0, 1, 1, 0, 1, 1, 0, 1, 0, 0 };
            // 14 floats at 4 bytes each give 56 bytes, which are copied raw and base64-embedded as
            // a second buffer.
            var bytes = new byte[data.Length * 4];
            Buffer.BlockCopy(data, 0, bytes, 0, bytes.Length);
            ((JArray)gltf["buffers"]).Add(new JObject { ["byteLength"] = bytes.Length, ["uri"] = "data:application/octet-stream;base64," + Convert.ToBase64String(bytes) });
            // Views at offsets 0, 8 and 32 cover 8 bytes (two times) and two blocks of 24 bytes
            // (two VEC3 each), which together fill the 56 bytes. The buffer index 1, view indices
            // 2–4 and accessor indices 2–4 assume that the base glTF has exactly one buffer, two
            // views and two accessors.
            foreach (var (offset, length) in new[] { (0, 8), (8, 24), (32, 24) })
                ((JArray)gltf["bufferViews"]).Add(new JObject { ["buffer"] = 1, ["byteOffset"] = offset, ["byteLength"] = length });
            ((JArray)gltf["accessors"]).Add(JObject.Parse(@"{ ""bufferView"": 2, ""componentType"": 5126, ""count"": 2, ""type"": ""SCALAR"", ""min"": [ 0 ], ""max"": [ 2 ] }"));
            ((JArray)gltf["accessors"]).Add(JObject.Parse(@"{ ""bufferView"": 3, ""componentType"": 5126, ""count"": 2, ""type"": ""VEC3"" }"));
            ((JArray)gltf["accessors"]).Add(JObject.Parse(@"{ ""bufferView"": 4, ""componentType"": 5126, ""count"": 2, ""type"": ""VEC3"" }"));
            // Both animations share the time accessor 2 and drive node 2's translation, with
            // "Open" using output accessor 3 and "Close" using 4.
            gltf["animations"] = JArray.Parse(@"[
  { ""name"": ""Open"", ""channels"": [ { ""sampler"": 0, ""target"": { ""node"": 2, ""path"": ""translation"" } } ], ""samplers"": [ { ""input"": 2, ""output"": 3 } ] },
  { ""name"": ""Close"", ""channels"": [ { ""sampler"": 0, ""target"": { ""node"": 2, ""path"": ""translation"" } } ], ""samplers"": [ { ""input"": 2, ""output"": 4 } ] } ]");
            return gltf.ToString();
        }
    }
}
