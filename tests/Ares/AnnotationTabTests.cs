using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.Player.Ares;
using Cysharp.Threading.Tasks;
using Shapes;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// Annotations as the annotation manager draws them and a saved space or a joining user gets them back: a line and an
    /// arrow drawn along the cursor are numbered per mode, written into AnnotationsData by the annotation factory, and
    /// rebuilt from that data with the same id, colour, thickness and end points.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class AnnotationRoundTripTests
    {
        private readonly AresAppFixture _app;
        public AnnotationRoundTripTests(AresAppFixture app) => _app = app;

        /// <summary>The draw-object prefab of the annotation container: the object with its shape child (and arrow head).</summary>
        private static T Prefab<T>(string name, bool arrowHead = false) where T : BaseDrawObject
        {
            var prefab = Engine.CreatePrefab(name);
            var drawObject = prefab.AddComponent<T>();
            var shape = new GameObject("Shape");
            shape.transform.SetParent(prefab.transform, false);
            shape.AddComponent<Polyline>();
            SerializedData.Set(drawObject, "_drawObject", shape);
            if (arrowHead)
            {
                var head = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                head.transform.SetParent(prefab.transform, false);
                SerializedData.Set(drawObject, "_arrowObject", head);
            }
            return drawObject;
        }

        [Fact]
        public void DrawnLineAndArrowAreSavedAsAnnotationsDataAndRebuiltFromIt()
        {
            Assert.True(_app.AllServicesInitialized);
            var mediators = new GameObject("Annotation mediators");
            mediators.SetActive(false);
            var annotationMediator = mediators.AddComponent<AnnotationMediator>();
            var objects = ScriptableObject.CreateInstance<AnnotationObjectsContainer>();
            objects.LineDrawObject = Prefab<LineDrawObject>("Line Draw");
            objects.ArrowDrawObject = Prefab<ArrowDrawObject>("Arrow Draw", true);
            annotationMediator.AnnotationObjectsContainer = objects;
            SerializedData.Set(annotationMediator, "_manipulationPanelMediator", mediators.AddComponent<ManipulationPanelMediator>());
            var synchronisation = mediators.AddComponent<AnnotationSynchronisationMediator>();
            // As SceneMonoInstaller binds them (the scene's mediators stand in the scene).
            var container = _app.Session.Container.CreateSubContainer();
            container.Bind<AnnotationMediator>().FromMethod(_ => annotationMediator).AsSingle();
            container.Bind<AnnotationSynchronisationMediator>().FromMethod(_ => synchronisation).AsSingle();
            container.Bind<AnnotationManager>().FromNew().AsSingle();
            var manager = container.Resolve<AnnotationManager>();
            // As the annotation mediator starts it.
            manager.Initialize();
            var cursor = new GameObject("Cursor").transform;
            manager.CursorTransform = cursor;
            void RemoveAll()
            {
                var removal = manager.RemoveAllAnnotationsAsync().AsTask();
                Assert.True(_app.Session.TickUntil(() => removal.IsCompleted, 5));
            }
            try
            {
                void Draw(AnnotationMode mode, Vector3 from, Vector3 to)
                {
                    manager.CurrentAnnotationMode = mode;
                    cursor.position = from;
                    manager.TryToAddPoint();
                    cursor.position = to;
                    _app.Session.Tick(2);
                    manager.TryToAddPoint();
                }
                manager.AnnotationColor = Color.green;
                Draw(AnnotationMode.LineDraw, new Vector3(0, 1, 2), new Vector3(0.5f, 1, 2));
                manager.AnnotationThickness = 0.02f;
                Draw(AnnotationMode.ArrowDraw, new Vector3(0, 0, 2), new Vector3(0, 0.4f, 2));
                Assert.Equal(new[] { "Line Draw 1", "Arrow Draw 1" }, manager.AllAnnotationObjects.Select(a => a.name));

                AnnotationsData data = AnnotationFactory.CreateAnnotationsData(manager.AllAnnotationObjects);
                LineDrawItem line = Assert.Single(data.LineDrawData);
                Assert.Equal(new Vector3(0, 1, 2), line.FirstPoint);
                Assert.Equal(new Vector3(0.5f, 1, 2), line.LastPoint);
                ArrowDrawItem arrow = Assert.Single(data.ArrowDrawData);
                Assert.Equal(new Vector3(0, 0.4f, 2), arrow.LastLinePoint);
                Assert.Equal(0.02f, arrow.Thickness);

                string lineId = line.Id, arrowId = arrow.Id;
                RemoveAll();
                Assert.Empty(manager.AllAnnotationObjects);
                manager.CreateAnnotations(data);

                var rebuiltLine = Assert.IsType<LineDrawObject>(manager.AllAnnotationObjects.Single(a => a.Id == lineId));
                // Numbering starts again once a mode has no annotation left.
                Assert.Equal("Line Draw 1", rebuiltLine.name);
                Assert.Equal(Color.green, rebuiltLine.AnnotationColor);
                Assert.Equal(new Vector3(0.5f, 1, 2), rebuiltLine.LastPoint);
                var rebuiltArrow = Assert.IsType<ArrowDrawObject>(manager.AllAnnotationObjects.Single(a => a.Id == arrowId));
                Assert.Equal(0.02f, rebuiltArrow.AnnotationThickness);
                Assert.Equal(new Vector3(0, 0, 2), rebuiltArrow.FirstLinePoint);
            }
            finally
            {
                RemoveAll();
                Object.Destroy(cursor.gameObject);
                Object.Destroy(mediators);
                _app.Session.Tick(1);
            }
        }
    }
}
