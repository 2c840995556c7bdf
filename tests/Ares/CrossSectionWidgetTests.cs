using System.Linq;
using System.Reflection;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Utilities.Enums;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// A cross section of the imported model from the tools window's visualization tab: the user pulls the plane widget out of the
    /// panel's widget menu onto the cover, and the plane (facing up through the widget) clips the model's materials; the widget's
    /// delete button takes the clipping away, undo brings the widget and its clipping back and redo deletes it again. A box widget
    /// aligned to the model in the panel's drop-down turns with the model; with no model in the space, the toast asks the user to
    /// import one.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class CrossSectionWidgetTests
    {
        private readonly AresAppFixture _app;
        public CrossSectionWidgetTests(AresAppFixture app) => _app = app;

        [Fact]
        public void APlaneWidgetPulledOntoTheModelClipsItsMaterialsUntilDeleted()
        {
            Assert.True(_app.AllServicesInitialized);
            var cover = ImportedModel.Pump(_app).Part("Cover").ModelNode.GetComponent<Renderer>();
            var material = cover.sharedMaterial;
            var hand = new RightHand(_app);
            try
            {
                var window = HandMenuBar.OpenTool(_app, ContentCreationMode.Visualization);
                CrossSectionWidget plane = null;
                foreach (var widget in window.GetComponentsInChildren<CrossSectionWidget>())
                    if (widget.WidgetType == CrossSectionType.Plane) plane = widget;
                Assert.NotNull(plane);
                Vector3 centre = cover.bounds.center;
                hand.Drag(plane.gameObject, centre - plane.transform.position);
                Assert.True(plane.IsActive);
                Assert.Equal(1f, material.GetFloat("_CROSSSECTION_CLIPPING_PLANE"));
                Assert.True(Vector4.Distance(new Vector4(0, 1, 0, centre.y), material.GetVector("_CrossSectionClipPlane")) < 1e-4f);

                var ui = (CrossSectionWidgetUi)typeof(CrossSectionWidget).GetField("_crossSectionWidgetUi", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(plane);
                _app.Session.InFrame(() => ui._deleteButton.TriggerOnClick());
                Assert.Equal(0f, material.GetFloat("_CROSSSECTION_CLIPPING_PLANE"));

                // Undo brings the deleted widget back, clipping where it did; redo deletes it again.
                var history = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
                _app.Session.InFrame(history.Undo);
                var restored = Assert.Single(Object.FindObjectsOfType<CrossSectionWidget>(), widget => widget.WidgetType == CrossSectionType.Plane && widget.IsActive);
                Assert.Equal(1f, material.GetFloat("_CROSSSECTION_CLIPPING_PLANE"));
                Assert.True(Vector4.Distance(new Vector4(0, 1, 0, centre.y), material.GetVector("_CrossSectionClipPlane")) < 1e-4f);
                _app.Session.InFrame(history.Redo);
                Assert.True(restored == null);
                Assert.Equal(0f, material.GetFloat("_CROSSSECTION_CLIPPING_PLANE"));
            }
            finally
            {
                hand.Dispose();
                HandMenuBar.CloseTools(_app);
                // The widget's steps leave the app's shared history, and the widget its undo brought back leaves the space.
                var history = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
                while (history.CanUndo) _app.Session.InFrame(history.Undo);
                _app.Session.InFrame(() => _app.Session.SceneComponent<CrossSectionWidgetMediator>().ClearAllActiveWidgets());
            }
        }

        [Fact]
        public void ABoxWidgetAlignedToTheModelTurnsWithItAndWithNoModelTheUserIsAskedToImportOne()
        {
            Assert.True(_app.AllServicesInitialized);
            var pump = ImportedModel.Pump(_app);
            var space = _app.Session.SceneComponent<SceneManagementMediator>().SceneObjectRegistry.ActiveSpace;
            var mediator = _app.Session.SceneComponent<CrossSectionWidgetMediator>();
            var hand = new RightHand(_app);
            CrossSectionWidget box = null;
            try
            {
                _app.Session.WithoutExceptions(() =>
                {
                    var window = HandMenuBar.OpenTool(_app, ContentCreationMode.Visualization);
                    box = window.GetComponentsInChildren<CrossSectionWidget>().Single(widget => widget.WidgetType == CrossSectionType.Box);
                    hand.Drag(box.gameObject, pump.Part("Cover").ModelNode.GetComponent<Renderer>().bounds.center - box.transform.position);
                    Assert.True(box.IsActive);
                    var alignment = (CanvasRegularDropDown)typeof(CrossSectionPanelGUIElement).GetField("_boxCrossSectionDropDown", BindingFlags.Instance | BindingFlags.NonPublic)
                        .GetValue(Object.FindObjectOfType<CrossSectionPanelGUIElement>());
                    Assert.Equal(new[] { "FreeMode", "AlignToWorldspace", "AlignToModel" }, alignment.RegularDropDownContainer.DropDownItems.Select(row => row.Text));
                    HandMenuBar.Choose(_app, alignment, "AlignToModel");
                    Assert.Equal(BoxAlingmentType.AlignToModel, mediator.BoxWidgetGroupAlignmentType);
                    var model = space.Models[0].transform;
                    _app.Session.InFrame(() => model.rotation = Quaternion.Euler(0, 30, 0) * model.rotation);
                    _app.Session.Tick();
                    Assert.True(Quaternion.Angle(model.rotation, box.transform.rotation) < 0.01f);

                    // With no model in the space, aligning the box to the model asks the user to import one.
                    HandMenuBar.Choose(_app, alignment, "FreeMode");
                    foreach (var aresModel in space.Models.ToList())
                    {
                        _app.Session.InFrame(() => _app.Session.SceneComponent<SceneViewManager>().DeleteModel(aresModel.ModelFile));
                        Assert.True(_app.Session.TickUntil(() => !space.Models.Contains(aresModel), 10));
                    }
                    HandMenuBar.Choose(_app, alignment, "AlignToModel");
                    // The box shows it as it next follows its alignment.
                    var toast = Object.FindObjectOfType<HudNotification>().ToastMessageWorldspace;
                    Assert.True(_app.Session.TickUntil(() => toast.CurrentMessage == "Import a model to align the box to it", 2), toast.CurrentMessage);
                });
            }
            finally
            {
                hand.Dispose();
                _app.Session.InFrame(() => mediator.UpdateBoxWidgetGroupAlignment(BoxAlingmentType.FreeMode));
                if (box != null && box.IsActive)
                    _app.Session.InFrame(() => ((CrossSectionWidgetUi)typeof(CrossSectionWidget).GetField("_crossSectionWidgetUi", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box))._deleteButton.TriggerOnClick());
                HandMenuBar.CloseTools(_app);
                var history = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
                while (history.CanUndo) _app.Session.InFrame(history.Undo);
                _app.Session.InFrame(() => mediator.ClearAllActiveWidgets());
            }
        }
    }
}
