using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.ARES.Systems.WelcomePanel;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The file browser: the welcome panel's "import model" closes the panel and opens the browser window where the panel was;
    /// its close button closes it.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class FileBrowserWindowTests
    {
        private readonly AresAppFixture _app;
        public FileBrowserWindowTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ImportModelOpensTheBrowserAndItsCloseButtonClosesIt()
        {
            Assert.True(_app.AllServicesInitialized);
            var welcome = _app.Session.Container.Resolve<WelcomePanelMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(welcome));
            var viewModel = Object.FindObjectOfType<SceneMonoInstaller>().WelcomePanelViewModel;

            _app.Session.InFrame(() => viewModel.ImportModelCommand.Execute());
            _app.Session.Tick();
            var browser = Object.FindObjectOfType<FileBrowserGuiElement>();
            Assert.NotNull(browser);
            Assert.Null(Object.FindObjectOfType<WelcomePanel>());

            // The browser's own close button (the panel's title bar has one too): the one the browser element names.
            var close = (Microsoft.MixedReality.Toolkit.UI.Interactable)typeof(FileBrowserGuiElement)
                .GetField("_closeButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(browser);
            _app.Session.InFrame(() => close.TriggerOnClick());
            _app.Session.Tick();
            Assert.Null(Object.FindObjectOfType<FileBrowserGuiElement>());
            _app.Session.Tick();
            if (Object.FindObjectOfType<WelcomePanel>() != null) _app.Session.InFrame(welcome.CloseWelcomePanel);
        }
    }
}
