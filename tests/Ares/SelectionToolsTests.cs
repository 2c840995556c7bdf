using System.Linq;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// ARES's selection tools from the selection panel of the interaction window, on the imported model: the user picks the replace
    /// mode's tab, air taps with the hand's ray (point and commit, the panel's first tool), or steps the panel's tool toggle to the
    /// box, sphere or cyclops tool, pulls the tool's widget out of the panel onto the model and presses apply; the part the ray hits
    /// first or the parts the widget reaches (the cyclops' reach 50 m deep along its view) become the
    /// selection, found by the dynamic raycast system on the parts the app prepared when the model came in.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SelectionToolsTests
    {
        private readonly AresAppFixture _app;
        public SelectionToolsTests(AresAppFixture app) => _app = app;

        private static string[] Selected() =>
            CalnoDex.GetService<ICalriNiaSelectionService>().CurrentlySelectedHierarchyElements.Select(e => e.ModelName).OrderBy(n => n).ToArray();

        [Fact]
        public void PointBoxSphereAndCyclopsToolsSelectThePartsTheyReach()
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Pump(_app);
            Bounds housing = model.Part("Housing").ModelNode.GetComponent<Renderer>().bounds;
            Bounds cover = model.Part("Cover").ModelNode.GetComponent<Renderer>().bounds;
            var handMenu = _app.Session.Container.Resolve<HandMenubarMediator>();
            handMenu.SetCurrentHandedness(Handedness.Right);
            handMenu.OpenGUI();
            GameObject bar = handMenu.HandMenubarController.GetMenuObject();
            var hand = new RightHand(_app);
            // The preview primitive the model's shaders draw while a widget is dragged (their global keywords).
            string previewDrawn = null;
            void Drawn(object sender, SelectionPreviewEventData preview)
            {
                if (preview.PreviewPrimitive == SelectionPreviewPrimitive.None) return;
                previewDrawn = string.Join(",", new[] { VisualizationModeSetup.WIDGET_PREVIEW_PRIMITIVE_SPHERE_KEYWORD,
                    VisualizationModeSetup.WIDGET_PREVIEW_PRIMITIVE_CUBE_KEYWORD }.Where(Shader.IsKeywordEnabled));
            }
            CalnoDex.GetService<ICalriNiaSelectionService>().PreviewUpdatedEvent += Drawn;
            try
            {
                _app.Session.Click(bar.Button("menubarToggleAction"));
                bar.GetComponent<HandMenubarGUIElement>().OpenMenubarAnimationCompleted();
                _app.Session.Click(bar.Button("interactionMenuAction_RightHand"));
                var window = Object.FindObjectOfType<ObjectInteractionPanel>();
                var modes = _app.Session.SceneComponent<ObjectInteractionStateHandler>();
                var before = modes.CurrentState.State;
                _app.Session.Click(window.SelectionFlatHeader.Tabs[0].Tab.gameObject.Button("Button"));
                // The mode's state keeps the state it came from.
                Assert.Equal(InteractionState.SelectionTabSelected, modes.CurrentState.State);
                Assert.Equal(before, modes.CurrentState.LastState);
                var nextTool = window.GetComponentInChildren<SelectionPanel>().transform.Find("_selectionToolToggle/_nextButton");
                // The panel's first tool, point and commit: the hand's ray from above the housing takes the first part it hits.
                // The ray aims beside the top's centre (a ray along the edge two triangles share hits neither).
                hand.Click(housing.center + new Vector3(0.1f, 3, 0.1f), Vector3.down);
                Assert.Equal(new[] { "Housing" }, Selected());

                // Steps to the next tool, pulls its widget (once it has spawned) to where the widget's pose puts it and applies.
                string[] Select(System.Func<Transform, Vector3> where)
                {
                    _app.Session.Click(nextTool);
                    var controller = Object.FindObjectOfType<MoveableSelectionWidgetController>();
                    var widget = controller.GetComponentInChildren<MoveableSelectionWidget>();
                    Assert.True(_app.Session.TickUntil(() => widget.GetComponent<Collider>().enabled, 5));
                    hand.Drag(widget.gameObject, where(widget.transform) - widget.transform.position);
                    _app.Session.Click(controller.transform.Find("ApplyButton"));
                    return Selected();
                }

                // A small box across the cover's top face, a small sphere across the housing's.
                Assert.Equal(new[] { "Cover" }, Select(_ => cover.center + Vector3.up * (cover.extents.y - 0.02f)));
                Assert.Equal(VisualizationModeSetup.WIDGET_PREVIEW_PRIMITIVE_CUBE_KEYWORD, previewDrawn);
                Assert.Equal(new[] { "Housing" }, Select(_ => housing.center + Vector3.up * (housing.extents.y - 0.02f)));
                Assert.Equal(VisualizationModeSetup.WIDGET_PREVIEW_PRIMITIVE_SPHERE_KEYWORD, previewDrawn);
                // The cyclops 2 m before the cover, looking at it.
                Assert.Equal(new[] { "Cover" }, Select(widget => cover.center - widget.forward * 2));
            }
            finally
            {
                CalnoDex.GetService<ICalriNiaSelectionService>().PreviewUpdatedEvent -= Drawn;
                hand.Dispose();
                _app.Session.InFrame(() => _app.Session.SceneComponent<ObjectInteractionMediator>().CloseGUI());
                handMenu.CloseGUI();
                // The app's history is shared by its tests: the selections are taken back.
                var history = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
                while (history.CanUndo) _app.Session.InFrame(history.Undo);
                _app.Session.Tick(2);
            }
        }
    }
}
