/*
 * Tests drive FlexiblePartsManager either directly, by setting TargetObject and calling
 * GenerateAsync in a frame, or through the hierarchy window's property panel. Every
 * GenerationStateUpdated call is recorded in a list, and each test waits for at least two entries:
 * the in-progress report, then the outcome. Targets are either bare GameObjects given a hierarchy
 * tree through the hierarchy service, or the Cable/Rod model that RodGltf writes as glTF text and
 * ImportedModel imports. Each finally block unsubscribes every handler, clears TargetObject and
 * destroys or deletes what it made, because the app is shared across the collection.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.UI;
using CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using Tests.AresShell;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.SceneManagement;
using Cysharp.Threading.Tasks;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// Flexible parts: generating one for a model's element spawns the wire from the "WirePrefab" resource, named after the
    /// element, and reports the generation as in progress for that element before it reports the outcome; for an imported cable
    /// the wire is built along it, and the part's reset takes it away.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class FlexiblePartsTests
    {
        private readonly AresAppFixture _app;
        public FlexiblePartsTests(AresAppFixture app) => _app = app;

        [Fact]
        public void GeneratingSpawnsTheWireForTheTargetedElement()
        {
            Assert.True(_app.AllServicesInitialized);
            var manager = _app.Session.Container.Resolve<FlexiblePartsManager>();
            // The cable here is an empty GameObject with no mesh at all.
            var cable = new GameObject("Cable");
            var hierarchy = CalnoDex.GetService<IHierarchyService>();
            // Waits up to 10 for the tree to be built, before looking up the cable's element.
            var build = hierarchy.CreateTreeFromTransform(cable.transform, false).AsTask();
            Assert.True(_app.Session.TickUntil(() => build.IsCompleted, 10));
            var element = hierarchy.GetAllElementsFromAllTrees().First(e => e.ModelNode == cable.transform);

            // Only the state and the wire are kept from each event.
            var states = new List<(FlexiblePartGenerationState state, GameObject wire)>();
            void OnState(FlexiblePartGenerationState state, bool? success, HierarchyTreeElement target, GameObject wire) => states.Add((state, wire));
            manager.GenerationStateUpdated += OnState;
            try
            {
                // The target must be set before GenerateAsync, which works on TargetObject.
                manager.TargetObject = element;
                _app.Session.InFrame(manager.GenerateAsync);
                // Only the first event is checked. The outcome reported for a mesh-less object is
                // left unasserted.
                Assert.True(_app.Session.TickUntil(() => states.Count >= 2, 10));
                Assert.Equal(FlexiblePartGenerationState.InProgress, states[0].state);
                // The wire is named "Flexible: " followed by the element's name.
                Assert.Equal("Flexible: Cable", states[0].wire.name);
                Assert.NotNull(states[0].wire.GetComponent<Wire>());
            }
            finally
            {
                manager.GenerationStateUpdated -= OnState;
                manager.TargetObject = null;
                Object.Destroy(cable);
            }
        }

        /// <summary>A flat plate (a square of 1 m with no height) as the element: its generation comes to an outcome.</summary>
        [Fact]
        public void GeneratingForAFlatPlateComesToAnOutcome()
        {
            Assert.True(_app.AllServicesInitialized);
            var manager = _app.Session.Container.Resolve<FlexiblePartsManager>();
            var plate = new GameObject("Plate");
            // The plate is four vertices at y = 0 spanning -0.5 to 0.5 on x and z, with two
            // triangles: a 1 m square of zero height.
            plate.AddComponent<MeshFilter>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(-0.5f, 0, 0.5f) },
                triangles = new[] { 0, 2, 1, 0, 3, 2 },
            };
            plate.AddComponent<MeshRenderer>();
            var hierarchy = CalnoDex.GetService<IHierarchyService>();
            var build = hierarchy.CreateTreeFromTransform(plate.transform, false).AsTask();
            Assert.True(_app.Session.TickUntil(() => build.IsCompleted, 10));
            var element = hierarchy.GetAllElementsFromAllTrees().First(e => e.ModelNode == plate.transform);

            var states = new List<(FlexiblePartGenerationState state, GameObject wire)>();
            void OnState(FlexiblePartGenerationState state, bool? success, HierarchyTreeElement target, GameObject wire) => states.Add((state, wire));
            manager.GenerationStateUpdated += OnState;
            try
            {
                manager.TargetObject = element;
                _app.Session.InFrame(manager.GenerateAsync);
                // The wait is longer than in the cable test, up to 30.
                Assert.True(_app.Session.TickUntil(() => states.Count >= 2, 30));
                // The last event must be some outcome, whichever one, rather than still in
                // progress.
                Assert.NotEqual(FlexiblePartGenerationState.InProgress, states[^1].state);
            }
            finally
            {
                manager.GenerationStateUpdated -= OnState;
                manager.TargetObject = null;
                // The wire is destroyed only if an event reported one.
                if (states.Count > 0 && states[^1].wire != null) Object.Destroy(states[^1].wire);
                Object.Destroy(plate);
            }
        }

        /// <summary>
        /// A cable imported as a model (an octagonal rod 5 cm across and 1 m long): in the hierarchy window the user opens the property
        /// panel, picks the rod's row and the panel's flexible-parts tab and presses generate: the rod becomes flexible (a wire mesh along
        /// it on the "Flexible: Rod" object, the panel's flexible toggle on, its reset offered); its reset, confirmed, takes the wire away.
        /// </summary>
        [Fact]
        public void AnImportedRodGeneratesAWireAlongItFromThePropertyPanelAndItsResetTakesTheWireAway()
        {
            Assert.True(_app.AllServicesInitialized);
            var manager = _app.Session.Container.Resolve<FlexiblePartsManager>();
            // The rod glTF is imported as a model named "rod". Its "Rod" part is the child node
            // that carries the mesh.
            var model = ImportedModel.Import(_app, "rod", RodGltf());
            var rod = model.Part("Rod");
            var states = new List<(FlexiblePartGenerationState state, bool? success, GameObject wire)>();
            void OnState(FlexiblePartGenerationState state, bool? success, HierarchyTreeElement target, GameObject wire) => states.Add((state, success, wire));
            // logMessageReceivedThreaded can fire from any thread, so errors go into a concurrent
            // queue.
            var errors = new System.Collections.Concurrent.ConcurrentQueue<string>();
            // Only errors and exceptions are kept. They must stay empty for the whole run, as
            // checked at the end.
            void OnLog(string condition, string stackTrace, LogType type) { if (type is LogType.Error or LogType.Exception) errors.Enqueue(condition); }
            manager.GenerationStateUpdated += OnState;
            Application.logMessageReceivedThreaded += OnLog;
            var notifications = CalnoDex.GetService<ICalriNiaNotificationService>();
            var shown = new List<ICalriNiaNotificationContainer>();
            // Every notification requested is recorded, so the reset's confirmation question can
            // be found.
            System.Action<ICalriNiaNotificationContainer> onShown = shown.Add;
            notifications.NotificationRequested += onShown;
            HandMenuBar.Press(_app, "hierarchyMenuAction_RightHand");
            var window = Object.FindObjectOfType<SpaceManagerGuiElement>().gameObject;
            // The row stays null until found, so the finally block only clicks it if the test got
            // that far.
            Transform row = null;
            try
            {
                // The window's property panel (hidden at its start), the rod's row, the panel's flexible-parts tab, its generate button.
                _app.Session.Tick();
                _app.Session.Click(window.Button("_propertyPanelToggle"));
                // The rod's rows stand at the list's end (below the models loaded before, e.g. the tests' pump): the user scrolls there.
                var list = window.GetComponentInChildren<CalriNia.ARES.GlobalGUI.ScrollableLists.AresScrollableList>();
                _app.Session.InFrame(() => list.ScrollVerticalValueAbsolute(list.LastScrollId));
                // Single throws unless exactly one visible row holds the rod's element.
                row = window.GetComponentsInChildren<ElementObjectBehaviour>().Single(r => r.Value == rod).transform.Find("SelectButton");
                _app.Session.Click(row);
                // The flexible-parts tab is chosen by its position, the second header tab.
                _app.Session.Click(window.GetComponentInChildren<TabHeaderHandler>().GetComponentsInChildren<CanvasHeaderTab>()[1].CalriNiaAction);
                var panel = window.GetComponentInChildren<FlexiblePartsGuiPanel>().gameObject;
                _app.Session.Click(panel.Button("_generateButtonAction"));
                // Up to 60 for the first two events, then 30 more ticks, so any later report
                // arrives and the last entry is the final one.
                Assert.True(_app.Session.TickUntil(() => states.Count >= 2, 60));
                _app.Session.Tick(30);
                var (state, success, wire) = states[^1];
                Assert.Equal((FlexiblePartGenerationState.Generated, true), (state, success));
                Assert.Equal("Flexible: Rod", wire.name);
                // The wire is placed on the layer named "FlexiblePartsLayer".
                Assert.Equal("FlexiblePartsLayer", LayerMask.LayerToName(wire.layer));
                // The wire's mesh runs along the rod (its 1 m, 5 cm across) where the rod stands.
                var rodBounds = rod.ModelNode.GetComponent<MeshRenderer>().bounds;
                var mesh = wire.GetComponent<SkinnedMeshRenderer>().sharedMesh;
                // The wire's world extent is computed from its mesh vertices, carried through the
                // wire's localToWorldMatrix.
                var wireBounds = GeometryUtility.CalculateBounds(mesh.vertices, wire.transform.localToWorldMatrix);
                // The rod's bounds are about 0.05 × 1 × 0.05 m. The wire must share their centre
                // within 2 cm and their size within 5 cm (vector distance).
                Assert.True(Vector3.Distance(rodBounds.center, wireBounds.center) < 0.02f, $"rod {rodBounds}, wire {wireBounds}");
                Assert.True(Vector3.Distance(rodBounds.size, wireBounds.size) < 0.05f, $"rod {rodBounds}, wire {wireBounds}");
                // After generation the toggle shows the part as flexible, and generate is
                // disabled.
                Assert.True(window.Button("_flexibleToggleButton").InteractableComponent.IsToggled);
                Assert.False(panel.Button("_generateButtonAction").IsEnable);

                _app.Session.Click(panel.Button("_resetButtonAction"));
                // Reset first asks for confirmation. If none shows up, the failure message lists
                // what was shown.
                Assert.True(_app.Session.TickUntil(() => shown.OfType<ARESConfirmationNotificationContainer>().Any(), 5), string.Join(",", shown));
                var question = shown.OfType<ARESConfirmationNotificationContainer>().Single();
                // The question's first button is pressed to confirm.
                _app.Session.InFrame(question.ButtonContainer[0].NotificationCallbackAction);
                _app.Session.Tick(5);
                // Unity's overloaded == is true for a destroyed object, so this checks the wire
                // was destroyed, which Assert.Null would not see.
                Assert.True(wire == null);
                // The reset reports NotGenerated with success, and generate becomes available
                // again.
                Assert.Equal((FlexiblePartGenerationState.NotGenerated, true), (states[^1].state, states[^1].success));
                Assert.True(panel.Button("_generateButtonAction").IsEnable);
                Assert.False(window.Button("_flexibleToggleButton").InteractableComponent.IsToggled);
                Assert.Empty(errors);
            }
            finally
            {
                if (row != null) _app.Session.Click(row);
                // The window and the hand menu are closed and the handlers removed before the
                // model is deleted.
                _app.Session.Click(window.Button("Close"));
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.HandMenu.HandMenubarMediator>().CloseGUI();
                notifications.NotificationRequested -= onShown;
                Application.logMessageReceivedThreaded -= OnLog;
                manager.GenerationStateUpdated -= OnState;
                manager.TargetObject = null;
                _app.Session.InFrame(() => _app.Session.SceneComponent<SceneViewManager>().DeleteModel(model));
                // The wait ends once the model's first root compares equal to null under Unity's
                // rules, meaning it has been destroyed.
                _app.Session.TickUntil(() => model.LocalModelData.Roots[0] == null, 10);
            }
        }

        /// <summary>
        /// The rod made flexible, its reset asked for, then the cable above it selected while the question is open: confirming
        /// resets the rod, whose wire goes and which can be generated again, not the cable.
        /// </summary>
        [Fact]
        public void AResetConfirmedAfterAnotherElementIsSelectedResetsThePartItWasAskedFor()
        {
            Assert.True(_app.AllServicesInitialized);
            var manager = _app.Session.Container.Resolve<FlexiblePartsManager>();
            // This imports the same glTF under a different name. Cable is the parent node and Rod
            // its meshed child.
            var model = ImportedModel.Import(_app, "rod-reset", RodGltf());
            var (rod, cable) = (model.Part("Rod"), model.Part("Cable"));
            var states = new List<(FlexiblePartGenerationState state, bool? success, HierarchyTreeElement target, GameObject wire)>();
            void OnState(FlexiblePartGenerationState state, bool? success, HierarchyTreeElement target, GameObject wire) => states.Add((state, success, target, wire));
            var shown = new List<ICalriNiaNotificationContainer>();
            System.Action<ICalriNiaNotificationContainer> onShown = shown.Add;
            var notifications = CalnoDex.GetService<ICalriNiaNotificationService>();
            notifications.NotificationRequested += onShown;
            manager.GenerationStateUpdated += OnState;
            try
            {
                // (The rod's part leaves the import layer once the app has prepared the model.)
                Assert.True(_app.Session.TickUntil(() => rod.ModelNode.gameObject.layer == LayerMask.NameToLayer("Default"), 10));
                // The rod is made flexible first, the same way as in the previous test but without
                // the UI.
                manager.TargetObject = rod;
                _app.Session.InFrame(manager.GenerateAsync);
                Assert.True(_app.Session.TickUntil(() => states.Count >= 2, 60));
                _app.Session.Tick(30);
                var wire = states[^1].wire;
                Assert.Equal((FlexiblePartGenerationState.Generated, true), (states[^1].state, states[^1].success));

                // Reset only asks the question here; nothing is reset until the question is
                // answered.
                _app.Session.InFrame(manager.Reset);
                Assert.True(_app.Session.TickUntil(() => shown.OfType<ARESConfirmationNotificationContainer>().Any(), 5));
                // Another element is targeted while the question is still open. This is the case
                // under test.
                manager.TargetObject = cable;
                // Last picks the newest confirmation question.
                _app.Session.InFrame(shown.OfType<ARESConfirmationNotificationContainer>().Last().ButtonContainer[0].NotificationCallbackAction);
                _app.Session.Tick(5);
                Assert.True(wire == null);
                // The reset's event names the rod as its target, not the cable that is targeted
                // now.
                Assert.Equal((FlexiblePartGenerationState.NotGenerated, true, rod), (states[^1].state, states[^1].success, states[^1].target));
                manager.TargetObject = rod;
                // Targeting the rod again shows it can be generated once more.
                Assert.True(manager.CanGenerateFlexiblePart());
            }
            finally
            {
                notifications.NotificationRequested -= onShown;
                manager.GenerationStateUpdated -= OnState;
                manager.TargetObject = null;
                _app.Session.InFrame(() => _app.Session.SceneComponent<SceneViewManager>().DeleteModel(model));
                _app.Session.TickUntil(() => model.LocalModelData.Roots[0] == null, 10);
            }
        }

        /// <summary>The glTF file of a rod along y: an octagonal prism (corners 2.5 cm from its axis, 1 m long) with its end caps, the
        /// ends' centres its first and last vertex.</summary>
        static string RodGltf()
        {
            // Vertex 0 is the bottom cap's centre at (0, -0.5, 0).
            var positions = new List<float> { 0, -0.5f, 0 };
            // Two rings of eight corners at radius 0.025: vertices 1–8 at y = -0.5 and 9–16 at y =
            // 0.5. Corner k sits at angle kπ/4, so k = 2 gives (0, y, 0.025).
            foreach (var y in new[] { -0.5f, 0.5f })
                for (int k = 0; k < 8; k++) positions.AddRange(new[] { 0.025f * Mathf.Cos(k * Mathf.PI / 4), y, 0.025f * Mathf.Sin(k * Mathf.PI / 4) });
            // Vertex 17 is the top cap's centre, making 18 vertices and 54 floats.
            positions.AddRange(new[] { 0f, 0.5f, 0f });
            var indices = new List<ushort>();
            for (int k = 0; k < 8; k++)
            {
                // For k = 7, a = 8 and b = (7 + 1) % 8 + 1 = 1, so the last side wraps to the
                // first corner. c and d are the corners 8 above a and b.
                ushort a = (ushort)(1 + k), b = (ushort)(1 + (k + 1) % 8), c = (ushort)(a + 8), d = (ushort)(b + 8);
                // Each of the eight sectors adds two side triangles, one bottom cap triangle
                // around vertex 0 and one top cap triangle around vertex 17: 12 indices each, 96
                // in all.
                indices.AddRange(new ushort[] { a, c, b, b, c, d, 0, a, b, 17, d, c });
            }
            // 54 floats × 4 = 216 bytes of positions, plus 96 indices × 2 = 192 bytes, gives 408
            // bytes.
            var bytes = new byte[positions.Count * 4 + indices.Count * 2];
            System.Buffer.BlockCopy(positions.ToArray(), 0, bytes, 0, positions.Count * 4);
            // The indices follow the positions directly, starting at byte 216.
            System.Buffer.BlockCopy(indices.ToArray(), 0, bytes, positions.Count * 4, indices.Count * 2);
            // The buffer is embedded as a base64 data URI, so the glTF needs no separate file. The
            // first accessor reads the 18 float positions, with min and max at the ±0.025 and ±0.5
            // extent, and the second reads the 96 ushort indices.
            return @"{ ""asset"": { ""version"": ""2.0"" }, ""scene"": 0, ""scenes"": [ { ""nodes"": [ 0 ] } ],
  ""nodes"": [ { ""name"": ""Cable"", ""children"": [ 1 ] }, { ""name"": ""Rod"", ""mesh"": 0 } ],
  ""meshes"": [ { ""primitives"": [ { ""attributes"": { ""POSITION"": 0 }, ""indices"": 1 } ] } ],
  ""buffers"": [ { ""byteLength"": " + bytes.Length + @", ""uri"": ""data:application/octet-stream;base64," + System.Convert.ToBase64String(bytes) + @""" } ],
  ""bufferViews"": [ { ""buffer"": 0, ""byteOffset"": 0, ""byteLength"": " + positions.Count * 4 + @" },
                     { ""buffer"": 0, ""byteOffset"": " + positions.Count * 4 + @", ""byteLength"": " + indices.Count * 2 + @" } ],
  ""accessors"": [ { ""bufferView"": 0, ""componentType"": 5126, ""count"": 18, ""type"": ""VEC3"", ""min"": [ -0.025, -0.5, -0.025 ], ""max"": [ 0.025, 0.5, 0.025 ] },
                   { ""bufferView"": 1, ""componentType"": 5123, ""count"": " + indices.Count + @", ""type"": ""SCALAR"" } ] }";
        }
    }
}
