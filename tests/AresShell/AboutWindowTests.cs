/*
 * Opens the about window through its manager and reads its version and licence texts. It then
 * closes the window with its own detachable-menu close and checks that the manager reported the
 * close and that the window is gone.
 */
using CalriNia.ARES.Systems.AboutMenu;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using Tests.CalriNiaServices;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The about window opens under the app's UI with the app's version and, as the licence server refuses the check-out,
    /// the demo-version licence text; its detachable menu's close button closes it through the mediator.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class AboutWindowTests
    {
        private readonly AresAppFixture _app;
        public AboutWindowTests(AresAppFixture app) => _app = app;

        [Fact]
        public void AboutWindowShowsTheVersionAndTheDemoLicenceAndClosesWithItsCloseButton()
        {
            Assert.True(_app.AllServicesInitialized);
            var about = Object.FindObjectOfType<AboutMenuManager>();
            Assert.True(_app.Session.WaitUntilInitialized(about));
            bool closed = false;
            // A named local function rather than a lambda, so the same delegate can be removed in
            // the finally block.
            void OnClosed(object sender, ICalriNiaGUIElement element) => closed = true;
            about.ClosedGui += OnClosed;
            try
            {
                about.OpenGUI();
                var window = Object.FindObjectOfType<AboutWindow>();
                Assert.NotNull(window);
                // The window is parented directly under the app's UI root.
                Assert.Same(CalnoDex.AppWorldService.AppUi, window.transform.parent);
                Assert.Equal(Application.version, window.transform.Find("Version").GetComponent<TextMeshProUGUI>().text);
                var licence = window.transform.Find("Licence").GetComponent<LocalizeStringEvent>();
                // Only the localization key is checked, not the translated text, so the result
                // does not depend on the selected language.
                Assert.Equal("Demo Version", licence.StringReference.TableEntryReference.Key);

                // Runs the close inside a frame; the checks right after expect both the closed
                // event and the window's removal to have happened by then.
                _app.Session.InFrame(window.GetComponent<DetachableMenu>().Close);
                Assert.True(closed);
                Assert.Null(Object.FindObjectOfType<AboutWindow>());
            }
            finally
            {
                about.ClosedGui -= OnClosed;
                // If an assertion failed while the window was open, the manager closes it here so
                // it does not carry over into later tests.
                if (Object.FindObjectOfType<AboutWindow>() != null) _app.Session.InFrame(about.CloseGUI);
            }
        }
    }
}
