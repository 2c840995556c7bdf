using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.ObjectInteraction.CompareTool;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Utilities.Enums;
using Newtonsoft.Json.Linq;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The compare tool, opened from the tools window's compare tab, on two valves centred at the same spot, their roots 16 cm apart
    /// (valve A 2 × 1 × 1 m, valve B 1 × 3 × 1 m): the panel's pick buttons take A and B from the hierarchy window's rows and show
    /// their names (A picked again as B is refused with a warning); the comparison box stands on A's centre, as large as the larger
    /// valve on each axis, with no position warning, its base plane clipping A and its comparand plane B across the user's x axis;
    /// the y axis button turns them across the user's y axis, the A-to-B toggle marks A and B and switches the clipping off, and reset ends the comparison.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class CompareToolTests
    {
        private readonly AresAppFixture _app;
        public CompareToolTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TwoValvesPickedOnThePanelAreClippedInABoxFittedToBothAlongTheChosenAxisAndReset()
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Import(_app, "valves", ValvesGltf());
            var (valveA, valveB) = (model.Part("ValveA"), model.Part("ValveB"));
            var (body, stem) = (model.Part("Body").ModelNode.GetComponent<Renderer>(), model.Part("Stem").ModelNode.GetComponent<Renderer>());
            var tool = _app.Session.Container.Resolve<ComparingTool>();
            var shown = new List<string>();
            System.Action<ICalriNiaNotificationContainer> onShown = container => shown.Add(((ScriptableObject)container).name);
            CalnoDex.GetService<ICalriNiaNotificationService>().NotificationRequested += onShown;
            GameObject panel = null;
            Component Control(string viewModel, string name) => panel.transform.Find(viewModel + "/" + name);
            void Press(string viewModel, string command) => _app.Session.Click(Control(viewModel, command));
            string Name(string field) => Control(nameof(ComparingSelectionViewModel), field).GetComponent<TMPro.TMP_Text>().text;
            // The hierarchy window's row of the valve: its button selects it.
            void Pick(HierarchyTreeElement valve) =>
                _app.Session.Click(Object.FindObjectOfType<SpaceManagerGuiElement>().GetComponentsInChildren<ElementObjectBehaviour>()
                    .Single(row => row.Value == valve).transform.Find("SelectButton"));
            try
            {
                _app.Session.WithoutExceptions(() =>
                {
                    var tools = HandMenuBar.OpenTool(_app, ContentCreationMode.ComparingObjects);
                    panel = Object.FindObjectOfType<ComparingPanel>().gameObject;
                    _app.Session.Click(tools.gameObject.Button("Detach"));
                    HandMenuBar.Press(_app, "hierarchyMenuAction_RightHand");
                    // The valves' rows stand at the list's end (below the models loaded before): the user scrolls there.
                    var list = Object.FindObjectOfType<SpaceManagerGuiElement>().GetComponentInChildren<CalriNia.ARES.GlobalGUI.ScrollableLists.AresScrollableList>();
                    _app.Session.InFrame(() => list.ScrollVerticalValueAbsolute(list.LastScrollId));
                    Press(nameof(ComparingSelectionViewModel), "SelectBaseObjectCommand");
                    Pick(valveA);
                    Assert.Equal("ValveA", Name("BaseObjectNameTxt"));
                    Press(nameof(ComparingSelectionViewModel), "SelectStackedObjectCommand");
                    Pick(valveA);
                    Assert.True(_app.Session.TickUntil(() => shown.Contains("_selectedSameObjectTwiceWarning"), 2));
                    Assert.Null(tool.StackedElement.Model);
                    Assert.Equal("", Name("StackedObjectNameTxt"));
                    Press(nameof(ComparingSelectionViewModel), "SelectStackedObjectCommand");
                    Pick(valveB);
                    Assert.Equal("ValveB", Name("StackedObjectNameTxt"));
                    _app.Session.TickUntil(() => false, 1);
                    Assert.DoesNotContain("_modelsDifferentPositionWarning", shown);

                    // The box: on A's centre, the larger valve's size on each axis; its planes clip A and B across the user's x axis (the
                    // valve's axis closest to it).
                    var camera = Camera.main.transform;
                    var box = tool.ComparingBoundBox;
                    var (basePlane, comparandPlane) = (box.BaseClippingPlane, box.ComparandClippingPlane);
                    Assert.True(Vector3.Distance(body.bounds.center, box.transform.position) < 1e-3f, box.transform.position.ToString());
                    Assert.True(Vector3.Distance(new Vector3(2, 3, 1), box.transform.lossyScale) < 1e-3f, box.transform.lossyScale.ToString());
                    Assert.Equal(new[] { body }, basePlane.GetRenderersCopy());
                    Assert.Equal(new[] { stem }, comparandPlane.GetRenderersCopy());
                    Assert.True(basePlane.IsKeywordOn && comparandPlane.IsKeywordOn);
                    Assert.Equal(1, Mathf.Abs(Vector3.Dot(basePlane.transform.up, camera.right)), 3);
                    Assert.Equal(-1, Vector3.Dot(basePlane.transform.up, comparandPlane.transform.up), 3);

                    Press(nameof(ComparingViewModel), "YAxisCommand");
                    Assert.Equal(CompareAxis.YAxis, tool.DataModel.Axis);
                    Assert.Equal(1, Mathf.Abs(Vector3.Dot(basePlane.transform.up, camera.up)), 3);

                    // A-to-B marks A and B and hides the box: its planes clip no more.
                    Press(nameof(ComparingViewModel), "EnableAtoBMode");
                    _app.Session.Tick(2);
                    Assert.True(valveA.GetProperty<ElementAToBModeProperty>() is { Value: true, IsElementAMode: true });
                    Assert.True(valveB.GetProperty<ElementAToBModeProperty>() is { Value: true, IsElementAMode: false });
                    Assert.False(basePlane.IsKeywordOn || comparandPlane.IsKeywordOn);

                    Press(nameof(ComparingViewModel), "ResetOptionsCommand");
                    _app.Session.TickUntil(() => false, 1);
                    Assert.True(box == null);
                    Assert.Null(tool.BaseElement.Model);
                    Assert.Equal("", Name("BaseObjectNameTxt"));
                    Assert.False(valveA.GetProperty<ElementAToBModeProperty>().Value || valveB.GetProperty<ElementAToBModeProperty>().Value);
                });
            }
            finally
            {
                CalnoDex.GetService<ICalriNiaNotificationService>().NotificationRequested -= onShown;
                if (panel != null) Press(nameof(ComparingViewModel), "ResetOptionsCommand");
                HandMenuBar.CloseTools(_app);
                _app.Session.InFrame(_app.Session.SceneComponent<SpaceManagerMediator>().CloseGUI);
                _app.Session.InFrame(() => _app.Session.SceneComponent<SceneViewManager>().DeleteModel(model));
                _app.Session.TickUntil(() => model.LocalModelData.Roots[0] == null, 10);
            }
        }

        /// <summary>The tests' model file with two valves: A's body (the 1 m box stretched to 2 m along x) and B's stem (stretched to 3 m
        /// along y), centred at the same spot, B's root 16 cm beside A's.</summary>
        private static string ValvesGltf()
        {
            var gltf = JObject.Parse(ImportedModel.Gltf());
            gltf["nodes"] = JArray.Parse(@"[ { ""name"": ""Valves"", ""children"": [ 1, 3 ] },
  { ""name"": ""ValveA"", ""children"": [ 2 ] }, { ""name"": ""Body"", ""mesh"": 0, ""scale"": [ 2, 1, 1 ] },
  { ""name"": ""ValveB"", ""translation"": [ 0.16, 0, 0 ], ""children"": [ 4 ] },
  { ""name"": ""Stem"", ""mesh"": 0, ""translation"": [ -0.16, 0, 0 ], ""scale"": [ 1, 3, 1 ] } ]");
            return gltf.ToString();
        }
    }
}
