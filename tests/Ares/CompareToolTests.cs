using CalriNia.ARES.Systems.ObjectInteraction.CompareTool;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The scene's compare tool on the imported model: with the housing as model A and the cover as model B, the panel's A-to-B
    /// toggle (its view model) marks the two parts as the A and the B side of the comparison, and switching it off clears them.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class CompareToolTests
    {
        private readonly AresAppFixture _app;
        public CompareToolTests(AresAppFixture app) => _app = app;

        [Fact]
        public void AToBToggleMarksModelAAndModelB()
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Pump(_app);
            Assert.True(_app.Session.TickUntil(() => _app.Session.Container.Resolve<ComparingTool>().BaseElement != null, 10));
            var tool = _app.Session.Container.Resolve<ComparingTool>();
            var panel = _app.Session.Container.Resolve<ComparingViewModel>();
            var (housing, cover) = (model.Part("Housing"), model.Part("Cover"));
            try
            {
                tool.BaseElement.Model = housing;
                tool.StackedElement.Model = cover;
                panel.EnableAtoBMode = true;
                Assert.True(housing.GetProperty<ElementAToBModeProperty>().Value);
                Assert.True(housing.GetProperty<ElementAToBModeProperty>().IsElementAMode);
                Assert.True(cover.GetProperty<ElementAToBModeProperty>().Value);
                Assert.False(cover.GetProperty<ElementAToBModeProperty>().IsElementAMode);

                panel.EnableAtoBMode = false;
                Assert.False(housing.GetProperty<ElementAToBModeProperty>().Value);
                Assert.False(cover.GetProperty<ElementAToBModeProperty>().Value);
            }
            finally
            {
                panel.EnableAtoBMode = false;
                tool.BaseElement.Model = null;
                tool.StackedElement.Model = null;
                _app.Session.Tick(1);
            }
        }
    }
}
