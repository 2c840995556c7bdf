using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using CalriNia.ARES.Systems.Tools.BoundingBoxWidget;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests.Ares
{
    /// <summary>
    /// The stack tool as SceneMonoInstaller binds it: the stacking tool and its models with the scene's stack-tool mediator.
    /// Two models with bounding boxes are stacked by the chosen mode: outside on top of the base (the sum of both
    /// half-heights above its centre, turned to the base's yaw), inside at the base's centre, and back to the centre on reset.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class StackToolTests
    {
        private readonly AresAppFixture _app;
        public StackToolTests(AresAppFixture app) => _app = app;

        [Fact]
        public void OutsideUpStacksTheModelOnTopOfTheBaseAndInsideAndResetCentreIt()
        {
            Assert.True(_app.AllServicesInitialized);
            var mediators = new GameObject("Stack tool mediators");
            mediators.SetActive(false);
            var mediator = mediators.AddComponent<StackToolMediator>();
            mediator.BoxConfiguration = new BoundingBoxConfiguration();
            var synchronisation = mediators.AddComponent<StackToolSynchronisation>();
            // As SceneMonoInstaller.InstallStackingTool binds them (the synchronisation's own references are not needed here).
            var container = _app.Session.Container.CreateSubContainer();
            SignalBusInstaller.Install(container);
            container.DeclareSignal<StackingPanelOpenedSignal>();
            container.Bind<StackingSelectionModel>().FromNew().AsSingle();
            container.Bind<StackingModel>().FromNew().AsSingle();
            container.Bind<StackingTool>().FromNew().AsSingle();
            container.Bind<StackingPanelViewModel>().FromNew().AsSingle();
            container.Bind<AlignmentViewModel>().FromNew().AsSingle();
            container.Bind<InsideStackingModeViewModel>().FromNew().AsSingle();
            container.Bind<OutsideStackingModeViewModel>().FromNew().AsSingle();
            container.Bind<StackingSelectionViewModel>().FromNew().AsSingle();
            container.Bind<StackToolMediator>().FromInstance(mediator).AsSingle();
            container.Bind<StackToolSynchronisation>().FromMethod(_ => synchronisation).AsSingle();

            // The viewer looks at the models along +z.
            var viewer = new GameObject("Main Camera") { tag = "MainCamera" };
            viewer.AddComponent<Camera>();
            var pump = GameObject.CreatePrimitive(PrimitiveType.Cube);
            pump.name = "Pump";
            pump.transform.position = new Vector3(0, 0, 5);
            pump.transform.localScale = new Vector3(2, 2, 2);
            pump.transform.rotation = Quaternion.Euler(0, 30, 0);
            var valve = GameObject.CreatePrimitive(PrimitiveType.Cube);
            valve.name = "Valve";
            valve.transform.position = new Vector3(4, 0, 5);
            try
            {
                var tool = container.Resolve<StackingTool>();
                Assert.Same(tool, mediator.StackingTool);
                tool.InitializeUi();
                // As the selection view model gives each picked model its bounding box.
                BoundingBoxControl Box(GameObject model)
                {
                    var box = model.AddComponent<BoundingBoxControl>();
                    box.Initialize(mediator.BoxConfiguration);
                    return box;
                }
                tool.BaseElement.BoundingBox = Box(pump);
                tool.StackedElement.BoundingBox = Box(valve);
                Assert.Equal(new Vector3(1, 1, 1), tool.BaseBox.BoundsExtents);

                tool.UpdateStackingMode(new OutsideStackingModeYup());
                tool.NewObjectSelected();
                Assert.True(Vector3.Distance(new Vector3(0, 1.5f, 5), valve.transform.position) < 1e-3f, valve.transform.position.ToString());
                Assert.Equal(30f, valve.transform.rotation.eulerAngles.y, 2);

                tool.UpdateStackingMode(new InsideStackingModeCenter());
                tool.ApplyStackingMode();
                Assert.True(Vector3.Distance(new Vector3(0, 0, 5), valve.transform.position) < 1e-3f, valve.transform.position.ToString());

                tool.UpdateStackingMode(new OutsideStackingModeYup());
                tool.ApplyStackingMode();
                tool.DataModel.StackMode.Reset();
                tool.ApplyStackingMode();
                Assert.True(Vector3.Distance(new Vector3(0, 0, 5), valve.transform.position) < 1e-3f, valve.transform.position.ToString());
            }
            finally
            {
                Object.Destroy(pump);
                Object.Destroy(valve);
                Object.Destroy(viewer);
                Object.Destroy(mediators);
                _app.Session.Tick(1);
            }
        }
    }
}
