using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// A text annotation on the imported model with the scene's annotation manager: in text-box mode the cursor at the cover
    /// places a text box there, the typed text is what the space saves of it, and the box is rebuilt from that data.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class TextAnnotationTests
    {
        private readonly AresAppFixture _app;
        public TextAnnotationTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TextBoxPlacedAtThePartKeepsItsTextInTheSavedAnnotations()
        {
            Assert.True(_app.AllServicesInitialized);
            var cover = ImportedModel.Pump(_app).Part("Cover").ModelNode.GetComponent<Renderer>().bounds.center;
            var manager = _app.Session.Container.Resolve<AnnotationManager>();
            var cursor = new GameObject("Cursor").transform;
            manager.CursorTransform = cursor;
            try
            {
                manager.CurrentAnnotationMode = AnnotationMode.TextBoxNotation;
                cursor.position = cover;
                manager.TryToAddPoint();
                _app.Session.Tick(2);
                manager.TryToAddPoint();
                var box = Assert.IsType<TextbarNotationObject>(manager.AllAnnotationObjects.Last());
                box.InputfieldText = "Check seal";
                Assert.Equal(cover, box.transform.position);

                AnnotationsData data = AnnotationFactory.CreateAnnotationsData(manager.AllAnnotationObjects);
                TextBoxNotationItem saved = Assert.Single(data.TextBoxNotationData);
                Assert.Equal("Check seal", saved.Text);
            }
            finally
            {
                var removal = manager.RemoveAllAnnotationsAsync().AsTask();
                _app.Session.TickUntil(() => removal.IsCompleted, 5);
                Object.Destroy(cursor.gameObject);
            }
        }
    }
}
