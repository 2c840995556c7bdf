using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using CalriNia.ARES.Systems.Tools.BoundingBoxWidget;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The scene's stack tool (as SceneMonoInstaller binds it with the scene's stack-tool mediator) on the imported model: the
    /// cover, picked as the stacked element, goes outside on top of the housing (the sum of both half-heights above its centre,
    /// turned to its yaw), inside to its centre, and back to the centre on reset.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class StackToolTests
    {
        private readonly AresAppFixture _app;
        public StackToolTests(AresAppFixture app) => _app = app;

        [Fact]
        public void OutsideUpStacksTheCoverOnTopOfTheHousingAndInsideAndResetCentreIt()
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Pump(_app);
            var housing = model.Part("Housing").ModelNode;
            var cover = model.Part("Cover").ModelNode;
            var pose = (cover.position, cover.rotation);
            var mediator = _app.Session.SceneComponent<StackToolMediator>();
            var tool = _app.Session.Container.Resolve<StackingTool>();
            var selection = _app.Session.Container.Resolve<StackingSelectionViewModel>();
            try
            {
                Assert.Same(tool, mediator.StackingTool);
                tool.InitializeUi();
                // As the selection view model gives each picked model its bounding box.
                BoundingBoxControl Box(StackingElement element, Transform picked)
                {
                    var box = selection.AddBoundingBox(element, picked);
                    box.Initialize(mediator.BoxConfiguration);
                    return element.BoundingBox = box;
                }
                Box(tool.BaseElement, housing);
                Box(tool.StackedElement, cover);
                Vector3 centre = housing.GetComponent<Renderer>().bounds.center;

                tool.UpdateStackingMode(new OutsideStackingModeYup());
                tool.NewObjectSelected();
                // Both boxes are 1 m high: the cover's centre stands 1 m above the housing's.
                Assert.True(Vector3.Distance(centre + Vector3.up, cover.position) < 1e-3f, cover.position.ToString());
                Assert.Equal(housing.rotation.eulerAngles.y, cover.rotation.eulerAngles.y, 2);

                tool.UpdateStackingMode(new InsideStackingModeCenter());
                tool.ApplyStackingMode();
                Assert.True(Vector3.Distance(centre, cover.position) < 1e-3f, cover.position.ToString());

                tool.UpdateStackingMode(new OutsideStackingModeYup());
                tool.ApplyStackingMode();
                tool.DataModel.StackMode.Reset();
                tool.ApplyStackingMode();
                Assert.True(Vector3.Distance(centre, cover.position) < 1e-3f, cover.position.ToString());
            }
            finally
            {
                tool.BaseElement.BoundingBox = tool.StackedElement.BoundingBox = null;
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
