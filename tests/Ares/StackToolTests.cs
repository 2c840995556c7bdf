using System.Linq;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using CalriNia.ARES.Systems.Tools.BoundingBoxWidget;
using CalriNia.Services.HierarchyService;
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
            void Press(string viewModel, string command) =>
                _app.Session.Click(panel.transform.Find(viewModel).GetComponentsInChildren<Interactable>().Single(b => b.name == command));
            // The hierarchy window's row of the part: its button selects it.
            void Pick(string part) =>
                _app.Session.Click(Object.FindObjectOfType<SpaceManagerGuiElement>().GetComponentsInChildren<ElementObjectBehaviour>()
                    .Single(row => (row.Value as HierarchyTreeElement)?.ModelName == part).transform.Find("SelectButton"));
            try
            {
                var tools = HandMenuBar.OpenTool(_app, ContentCreationMode.StackObjects);
                panel = Object.FindObjectOfType<StackingPanel>().gameObject;
                // The tools window, detached from the hand menu, stays open beside the hierarchy window.
                _app.Session.Click(tools.gameObject.Button("Detach"));
                HandMenuBar.Press(_app, "hierarchyMenuAction_RightHand");
                Press(nameof(StackingSelectionViewModel), "SelectBaseObjectCommand");
                Pick("Housing");
                Press(nameof(StackingSelectionViewModel), "SelectStackedObjectCommand");
                Pick("Cover");

                Press(nameof(OutsideStackingModeViewModel), "StackModeYUp");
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
                hand.Click(centre + Vector3.up * 3, Vector3.down);
                Press(nameof(StackingSelectionViewModel), "SelectStackedObjectCommand");
                // The cover stands below the housing: the ray comes from its side.
                hand.Click(cover.GetComponent<Renderer>().bounds.center + Vector3.right * 3, Vector3.left);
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
    }
}
