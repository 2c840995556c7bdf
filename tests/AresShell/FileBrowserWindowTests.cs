using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.ARES.Systems.WelcomePanel;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The file browser: the welcome panel's "import model" closes the panel and opens the browser window where the panel was,
    /// listing the demo folder's files (demo mode: the licence is refused); a picked file that is none of the demo files is
    /// refused with the demo-mode notice; its close button closes it.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class FileBrowserWindowTests
    {
        private readonly AresAppFixture _app;
        public FileBrowserWindowTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ImportModelOpensTheBrowserListingTheDemoFolder()
        {
            Assert.True(_app.AllServicesInitialized);
            var welcome = _app.Session.Container.Resolve<WelcomePanelMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(welcome));
            var viewModel = Object.FindObjectOfType<SceneMonoInstaller>().WelcomePanelViewModel;
            string file = System.IO.Path.Combine(Application.streamingAssetsPath, "valve.gltf");
            System.IO.File.WriteAllText(file, "{}");
            var notices = new System.Collections.Generic.List<CalriNia.VeldeLin.Definitions.NotificationService.ICalriNiaNotificationContainer>();
            CalriNia.VeldeLin.Core.Application.CalnoDex.NotificationService.NotificationRequested += notices.Add;
            try
            {
                _app.Session.InFrame(() => viewModel.ImportModelCommand.Execute());
                _app.Session.Tick();
                var browser = Object.FindObjectOfType<FileBrowserGuiElement>();
                Assert.NotNull(browser);
                Assert.Null(Object.FindObjectOfType<WelcomePanel>());

                FileBrowserListItem row = null;
                Assert.True(_app.Session.TickUntil(() => (row = System.Linq.Enumerable.FirstOrDefault(browser.GetComponentsInChildren<FileBrowserListItem>(),
                    r => (r.Value as FileBrowserListItemContainer)?.FileIOElement.FullSystemPath == file)) != null, 5));
                _app.Session.Click(row.gameObject.Button("_selectButton"));
                Assert.True(_app.Session.TickUntil(() => notices.Count > 0, 5));
                Assert.Same(typeof(CalriNiaFileBrowser).GetField("DemoModeAcknowledgementNotificationContainer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .GetValue(Object.FindObjectOfType<CalriNiaFileBrowser>()), notices[0]);
                Assert.Same(browser, Object.FindObjectOfType<FileBrowserGuiElement>());

                // The browser's own close button (the panel's title bar has one too): the one the browser element names.
                var close = (Microsoft.MixedReality.Toolkit.UI.Interactable)typeof(FileBrowserGuiElement)
                    .GetField("_closeButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(browser);
                _app.Session.InFrame(() => close.TriggerOnClick());
                _app.Session.Tick();
                Assert.Null(Object.FindObjectOfType<FileBrowserGuiElement>());
                _app.Session.Tick();
                if (Object.FindObjectOfType<WelcomePanel>() != null) _app.Session.InFrame(welcome.CloseWelcomePanel);
            }
            finally
            {
                CalriNia.VeldeLin.Core.Application.CalnoDex.NotificationService.NotificationRequested -= notices.Add;
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void AFolderPickedWhileAnotherIsStillListingShowsOnlyItsOwnRows()
        {
            Assert.True(_app.AllServicesInitialized);
            var welcome = _app.Session.Container.Resolve<WelcomePanelMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(welcome));
            var viewModel = Object.FindObjectOfType<SceneMonoInstaller>().WelcomePanelViewModel;
            // A folder of six folders, listed over frames, and a folder of one.
            var many = new CalriNia.Services.FileIOService.CalriNiaDirectory(@"root\persistentpath\browse-many");
            var one = new CalriNia.Services.FileIOService.CalriNiaDirectory(@"root\persistentpath\browse-one");
            for (int i = 0; i < 6; i++) System.IO.Directory.CreateDirectory(System.IO.Path.Combine(many.FullSystemPath, "m" + i));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(one.FullSystemPath, "o"));
            _app.Session.InFrame(() => viewModel.ImportModelCommand.Execute());
            _app.Session.Tick();
            var browser = Object.FindObjectOfType<CalriNiaFileBrowser>();
            try
            {
                var element = browser.FileBrowserGuiElement;
                // The opening listing ends first, so each fill counted below is one the picks start.
                var spinner = (GameObject)CalriNia.Player.Ares.SerializedData.Get(element, "_fileLoadingAnimation");
                Assert.True(_app.Session.TickUntil(() => !spinner.activeSelf, 5));
                int filling = 0;
                element.OneFileLoadedAndReady += (done, _) => filling += done ? -1 : 1;
                // Licensed, the browser lets the user switch folders (demo mode disables it).
                browser.DisableSwitchDirectories = false;
                var actions = (FileBrowserGUIActions)browser.SetGuiActions();
                _app.Session.InFrame(() => actions.PickDirectory(many));
                _app.Session.Tick();
                _app.Session.InFrame(() => actions.PickDirectory(one));
                Assert.True(_app.Session.TickUntil(() => filling <= 0, 10));
                Assert.Equal(new[] { "o" }, System.Linq.Enumerable.Select(element.CurrentContent, row => row.FileIOElement.DisplayName));

                // Up at the root, the user-data folder is listed beside the others, so the user can go back into it.
                _app.Session.InFrame(() => actions.PickDirectory(CalriNia.Services.FileIOService.CalriNiaDirectory.ROOT));
                Assert.True(_app.Session.TickUntil(() => System.Linq.Enumerable.Any(element.CurrentContent,
                    row => row.FileIOElement.ToString() == CalriNia.Services.FileIOService.CalriNiaDirectory.PERSISTENTDATA.ToString()), 10));
            }
            finally
            {
                _app.Session.InFrame(browser.CloseGUI);
                _app.Session.Tick();
                if (Object.FindObjectOfType<WelcomePanel>() != null) _app.Session.InFrame(welcome.CloseWelcomePanel);
                System.IO.Directory.Delete(many.FullSystemPath, true);
                System.IO.Directory.Delete(one.FullSystemPath, true);
            }
        }
    }
}
