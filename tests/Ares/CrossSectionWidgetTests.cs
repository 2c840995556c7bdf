using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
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
    /// delete button takes the clipping away.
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
            }
            finally
            {
                hand.Dispose();
                HandMenuBar.CloseTools(_app);
                // The widget's steps (a deleted widget's are skipped) leave the app's shared history.
                var history = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
                while (history.CanUndo) _app.Session.InFrame(history.Undo);
            }
        }
    }
}
