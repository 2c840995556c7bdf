using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.VeldeLin.Utilities.Enums;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// A text annotation on the imported model from the tools window's annotation tab: the user presses the text-box mode, picks the
    /// drawing hand and air-taps with the cursor in front of the index tip at the cover; the text box stands at the cursor, and the
    /// typed text is what the space saves of it; the text box's delete button deletes it.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class TextAnnotationTests
    {
        private readonly AresAppFixture _app;
        public TextAnnotationTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ATapInTextBoxModePlacesATextBoxWhoseTypedTextIsSaved()
        {
            Assert.True(_app.AllServicesInitialized);
            var cover = ImportedModel.Pump(_app).Part("Cover").ModelNode.GetComponent<Renderer>().bounds.center;
            var manager = _app.Session.Container.Resolve<AnnotationManager>();
            HandMenuBar.OpenTool(_app, ContentCreationMode.Annotation);
            var hand = new RightHand(_app);
            try
            {
                var panel = Object.FindObjectOfType<AnnotationPanel>();
                _app.Session.Click(panel.transform.Find("AnnotationViewModel/TextBoxNotationMode"));
                Assert.Equal(AnnotationMode.TextBoxNotation, manager.CurrentAnnotationMode);
                HandMenuBar.Choose(_app, panel.HandTypeDropdown, "Right");
                var cursorAt = cover + new Vector3(0, 0, 0.15f);
                hand.PointAt(cover, () => Vector3.Distance(manager.CursorTransform.position, cursorAt) < 1e-3f);
                hand.Tap();

                var box = Assert.IsType<TextbarNotationObject>(Assert.Single(manager.AllAnnotationObjects));
                Assert.True(Vector3.Distance(cursorAt, box.transform.position) < 1e-3f, box.transform.position.ToString());
                box.InputfieldText = "Check seal";
                TextBoxNotationItem saved = Assert.Single(AnnotationFactory.CreateAnnotationsData(manager.AllAnnotationObjects).TextBoxNotationData);
                Assert.Equal("Check seal", saved.Text);

                _app.Session.Click(box.transform.Find("_textboxButtons"));
                _app.Session.Tick(2);
                Assert.Empty(manager.AllAnnotationObjects);
                Assert.True(box == null);
            }
            finally
            {
                hand.Dispose();
                HandMenuBar.CloseTools(_app);
                var removal = manager.RemoveAllAnnotationsAsync().AsTask();
                _app.Session.TickUntil(() => removal.IsCompleted, 5);
            }
        }
    }
}
