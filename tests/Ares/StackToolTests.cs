using System.Linq;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using CalriNia.ARES.Systems.Tools.BoundingBoxWidget;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using CalriNia.VeldeLin.Utilities.Enums;
using Microsoft.MixedReality.Toolkit.UI;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The stack tool, opened from the tools window's stack tab, on the imported model: the panel's pick buttons take the housing as
    /// the base and the cover as the stacked model from the hierarchy window's rows; its outside-up mode puts the cover on top of the
    /// housing (the sum of both half-heights above its centre, turned to its yaw), its inside centre mode into the housing's centre,
    /// and its reset puts the cover back where it stood; with the pick way stepped to point and commit, the hand's ray and air tap
    /// after a pick button take the parts instead.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class StackToolTests
    {
        private readonly AresAppFixture _app;
        public StackToolTests(AresAppFixture app) => _app = app;

        /// <summary>Presses the stacking panel's button of the view model's command.</summary>
        private void PressOn(GameObject panel, string viewModel, string command) =>
            _app.Session.Click(panel.transform.Find(viewModel).GetComponentsInChildren<Interactable>().Single(b => b.name == command));

        /// <summary>Opens the stack tool's tab of the tools window, detached from the hand menu so that it stays open beside the hierarchy
        /// window the user opens next; returns the stacking panel.</summary>
        private GameObject OpenStackTool()
        {
            var tools = HandMenuBar.OpenTool(_app, ContentCreationMode.StackObjects);
            _app.Session.Click(tools.gameObject.Button("Detach"));
            HandMenuBar.Press(_app, "hierarchyMenuAction_RightHand");
            return Object.FindObjectOfType<StackingPanel>().gameObject;
        }

        /// <summary>Picks the base and the stacked part from the hierarchy window's rows and presses the outside-up mode.</summary>
        private void StackOnTop(GameObject panel, HierarchyTreeElement baseModel, HierarchyTreeElement stacked)
        {
            PressOn(panel, nameof(StackingSelectionViewModel), "SelectBaseObjectCommand");
            Pick(baseModel);
            PressOn(panel, nameof(StackingSelectionViewModel), "SelectStackedObjectCommand");
            Pick(stacked);
            PressOn(panel, nameof(OutsideStackingModeViewModel), "StackModeYUp");
        }

        /// <summary>Presses the hierarchy window's row of the part (its button selects it); a part not shown stands at the list's end (the
        /// models loaded last): the user scrolls there.</summary>
        private void Pick(HierarchyTreeElement part)
        {
            var window = Object.FindObjectOfType<SpaceManagerGuiElement>();
            ElementObjectBehaviour Row() => window.GetComponentsInChildren<ElementObjectBehaviour>().SingleOrDefault(row => row.Value == part);
            var list = window.GetComponentInChildren<CalriNia.ARES.GlobalGUI.ScrollableLists.AresScrollableList>();
            if (Row() == null) _app.Session.InFrame(() => list.ScrollVerticalValueAbsolute(list.LastScrollId));
            _app.Session.Click(Row().transform.Find("SelectButton"));
        }

        [Fact]
        public void PickedFromTheHierarchyOrByTheHandsRayTheCoverStacksOnTopOfTheHousingInsideItAndBack()
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Pump(_app);
            var housing = model.Part("Housing").ModelNode;
            var cover = model.Part("Cover").ModelNode;
            var pose = (cover.position, cover.rotation);
            Vector3 centre = housing.GetComponent<Renderer>().bounds.center;
            GameObject panel = null;
            var hand = new RightHand(_app);
            void Press(string viewModel, string command) => PressOn(panel, viewModel, command);
            try
            {
                panel = OpenStackTool();
                StackOnTop(panel, model.Part("Housing"), model.Part("Cover"));
                // Both boxes are 1 m high: the cover's centre stands 1 m above the housing's.
                Assert.True(Vector3.Distance(centre + Vector3.up, cover.position) < 1e-3f, cover.position.ToString());
                Assert.Equal(housing.rotation.eulerAngles.y, cover.rotation.eulerAngles.y, 2);

                Press(nameof(InsideStackingModeViewModel), "StackModeCenter");
                Assert.True(Vector3.Distance(centre, cover.position) < 1e-3f, cover.position.ToString());

                Press(nameof(StackingPanelViewModel), "ResetStackingCommand");
                Assert.True(Vector3.Distance(pose.position, cover.position) < 1e-3f, cover.position.ToString());

                // The pick way stepped to point and commit: after a pick button, the hand's ray and air tap take the part it hits.
                Press(nameof(StackingPanelViewModel), "ResetUiCommand");
                _app.Session.Click(panel.transform.Find(nameof(StackingSelectionViewModel) + "/StackSelectionCommand/_nextButton"));
                // The pointer's selection tool lives in the interaction window's selection panel: the user opens it beside.
                HandMenuBar.Press(_app, "interactionMenuAction_RightHand");
                Press(nameof(StackingSelectionViewModel), "SelectBaseObjectCommand");
                // The ray aims beside the top's centre (a ray along the edge two triangles share hits neither).
                hand.Click(centre + new Vector3(0.1f, 3, 0.1f), Vector3.down);
                Press(nameof(StackingSelectionViewModel), "SelectStackedObjectCommand");
                hand.Click(cover.GetComponent<Renderer>().bounds.center + new Vector3(0.1f, 3, 0.1f), Vector3.down);
                Press(nameof(OutsideStackingModeViewModel), "StackModeYUp");
                Assert.True(Vector3.Distance(centre + Vector3.up, cover.position) < 1e-3f, cover.position.ToString());
            }
            finally
            {
                hand.Dispose();
                _app.Session.InFrame(() => _app.Session.SceneComponent<CalriNia.ARES.Systems.ObjectInteraction.ObjectInteractionMediator>().CloseGUI());
                if (panel != null) Press(nameof(StackingPanelViewModel), "ResetUiCommand");
                HandMenuBar.CloseTools(_app);
                _app.Session.InFrame(_app.Session.SceneComponent<SpaceManagerMediator>().CloseGUI);
                Object.Destroy(housing.GetComponent<BoundingBoxControl>());
                Object.Destroy(cover.GetComponent<BoundingBoxControl>());
                cover.SetPositionAndRotation(pose.position, pose.rotation);
                _app.Session.Tick(1);
                // The app's model is shared by its tests: it is as unchanged as before.
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.SceneManagement.SceneChangedObjectManager>().Reset();
            }
        }

        /// <summary>
        /// A glTF model of a pallet, a crate (turned 30° about its up axis) and a lantern, three boxes of different sizes, imported as the
        /// settings hold it stands as modelled (its root not turned, the pallet's up the world's); a copy, with up vector Z, scale 1:10 and
        /// the decimetre chosen on its loading cube, is turned as UpVector.Z turns and a hundredth of the size. With the stack tool the crate,
        /// picked onto the pallet, rests on it at its yaw; the left and up alignments slide it flush with the pallet's left and far sides;
        /// the lantern, stacked onto the crate, rests on the crate.
        /// </summary>
        [Fact]
        public void ImportedUprightPartsOfDifferentSizesStackOnEachOtherAndAlignFlush()
        {
            Assert.True(_app.AllServicesInitialized);
            var gltf = Newtonsoft.Json.Linq.JObject.Parse(ImportedModel.Gltf());
            gltf["nodes"] = Newtonsoft.Json.Linq.JArray.Parse(@"[ { ""name"": ""Cargo"", ""children"": [ 1, 2, 3 ] },
  { ""name"": ""Pallet"", ""mesh"": 0, ""translation"": [ -1.5, 0, 0 ], ""scale"": [ 1.2, 0.15, 1 ] },
  { ""name"": ""Crate"", ""mesh"": 0, ""rotation"": [ 0, 0.258819, 0, 0.965926 ], ""scale"": [ 0.6, 0.5, 0.4 ] },
  { ""name"": ""Lantern"", ""mesh"": 0, ""translation"": [ 1.5, 0, 0 ], ""scale"": [ 0.2, 0.3, 0.2 ] } ]");
            var exceptions = new System.Collections.Concurrent.ConcurrentQueue<string>();
            void OnLog(string condition, string stackTrace, LogType type) { if (type == LogType.Exception) exceptions.Enqueue(condition + "\n" + stackTrace); }
            Application.logMessageReceivedThreaded += OnLog;
            var (loader, id) = ImportedModel.Load(_app, "cargo-z", gltf.ToString());
            // The cube's choices: up vector Y to Z, scale 1:1 to 1:10, unit m to dm.
            foreach (var (toggle, step) in new[] { ("_setUpVectorToggle", "nextButton"), ("_setScaleToggle", "nextButton"), ("_setImportUnitToggle", "previousButton") })
                _app.Session.Click(loader.GetComponentsInChildren<CalriNia.ARES.GlobalGUI.Toggles.CircularToggle>(true).Single(t => t.name == toggle).transform.Find(step));
            var turned = ImportedModel.Confirm(_app, loader, id);
            var model = ImportedModel.Import(_app, "cargo", gltf.ToString());
            Transform root = model.LocalModelData.Roots[0], pallet = model.Part("Pallet").ModelNode, crate = model.Part("Crate").ModelNode,
                lantern = model.Part("Lantern").ModelNode;
            GameObject panel = null;
            void Press(string viewModel, string command) => PressOn(panel, viewModel, command);
            Bounds Box(Transform part) => part.GetComponent<Renderer>().bounds;
            // The upper part rests on the lower: its bottom on the lower's top, centred over it.
            void RestsOn(Transform lower, Transform upper)
            {
                Assert.Equal(Box(lower).max.y, Box(upper).min.y, 3);
                Assert.True(Vector3.Distance(Vector3.ProjectOnPlane(Box(lower).center, Vector3.up), Vector3.ProjectOnPlane(Box(upper).center, Vector3.up)) < 1e-3f, Box(upper).ToString());
            }
            try
            {
                Assert.True(Quaternion.Angle(Quaternion.identity, root.localRotation) < 0.1f, root.localRotation.eulerAngles.ToString());
                Assert.True(Vector3.Angle(Vector3.up, pallet.up) < 0.1f, pallet.up.ToString());
                var turnedRoot = turned.LocalModelData.Roots[0];
                Assert.True(Quaternion.Angle(UpVector.Z.GetOrientation(), turnedRoot.localRotation) < 0.1f,
                    turnedRoot.localRotation.eulerAngles.ToString());
                Assert.True(Vector3.Distance(root.lossyScale * 0.01f, turnedRoot.lossyScale) < 1e-5f, turnedRoot.lossyScale.ToString());

                panel = OpenStackTool();
                StackOnTop(panel, model.Part("Pallet"), model.Part("Crate"));
                RestsOn(pallet, crate);
                // Turned to the pallet's yaw.
                Assert.True(Quaternion.Angle(pallet.rotation, crate.rotation) < 0.1f, crate.rotation.eulerAngles.ToString());

                Press(nameof(AlignmentViewModel), "AlignHorizontalLeftCommand");
                Press(nameof(AlignmentViewModel), "AlignVerticalUpCommand");
                Assert.Equal(Box(pallet).max.y, Box(crate).min.y, 3);
                Assert.Equal(Box(pallet).min.x, Box(crate).min.x, 3);
                Assert.Equal(Box(pallet).max.z, Box(crate).max.z, 3);

                // The crate becomes the base of the lantern.
                Press(nameof(StackingPanelViewModel), "ResetUiCommand");
                StackOnTop(panel, model.Part("Crate"), model.Part("Lantern"));
                RestsOn(crate, lantern);
                _app.Session.TickUntil(() => false, 1);
                Assert.Empty(exceptions);
            }
            finally
            {
                Application.logMessageReceivedThreaded -= OnLog;
                if (panel != null) Press(nameof(StackingPanelViewModel), "ResetUiCommand");
                HandMenuBar.CloseTools(_app);
                _app.Session.InFrame(_app.Session.SceneComponent<SpaceManagerMediator>().CloseGUI);
                foreach (var loaded in new[] { model, turned }) _app.Session.InFrame(() => _app.Session.SceneComponent<SceneViewManager>().DeleteModel(loaded));
                _app.Session.TickUntil(() => root == null && turned.LocalModelData.Roots[0] == null, 10);
            }
        }
    }
}
