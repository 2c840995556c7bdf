using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.Ares.Pro.Omniverse;
using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.Omniverse;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Definitions.FileIOService;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// Browsing an Omniverse server from the file browser window: its Omniverse toggle (offered once licensed: the test begins
    /// behind the gate) asks for a login; logged in to the server (the omniclient stand-in, serving this machine's folders), the
    /// window shows the server's root, whose folders a pick opens down to a folder of models; the local-drive toggle leaves it. The login's credentials are not kept off
    /// Windows (the credential store needs DPAPI).
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class OmniverseBrowsingTests
    {
        private readonly AresAppFixture _app;
        public OmniverseBrowsingTests(AresAppFixture app) => _app = app;

        private T Run<T>(Task<T> task)
        {
            Assert.True(_app.Session.TickUntil(() => task.IsCompleted, 10));
            return task.Result;
        }

        [Fact]
        public void LoggedInFromTheBrowsersOmniverseToggle_TheBrowserShowsTheServersFolders()
        {
            Assert.True(_app.AllServicesInitialized);
            var folder = Path.Combine(_app.Root, "Omniverse");
            Directory.CreateDirectory(Path.Combine(folder, "Textures"));
            File.WriteAllBytes(Path.Combine(folder, "Gearbox.usd"), new byte[42]);
            var browser = UnityEngine.Object.FindObjectOfType<CalriNiaFileBrowser>(true);
            ICalriNiaDirectory shown = null;
            _app.Session.InFrame(() => browser.OpenGUI(new BrowserControlSettings
            {
                StartDirectory = CalriNiaDirectory.ROOT, Filters = new List<ICalriNiaDirectoryContentFilter>(),
                DirectoryChanged = directory => shown = directory, FilePicked = _ => { },
            }));
            // Licensed, the window offers its Omniverse toggle and lets the user switch folders (demo mode disables both).
            browser.GUIElementGUIController.SetOmniverseToggleEnabled(true);
            browser.DisableSwitchDirectories = false;
            _app.Session.Click(browser.FileBrowserGuiElement.gameObject.Button("_omniverseToggle"));
            // The login panel's login: the server, the user's name and password.
            const string server = "omniverse://localhost";
            var connector = _app.Session.Container.Resolve<OmniverseConnector>();
            connector.ServerUrl = server;
            connector.Client.Credentials = new Credentials { UserName = "ada", Password = "secret" };
            connector.Client.SignOut(server);
            connector.Client.Reconnect(server);
            Assert.True(_app.Session.TickUntil(() => shown is OmniDirectory, 5));

            foreach (var name in folder.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                // A folder row's pick, as the window's list hands it to the browser.
                var next = Run(shown.GetDirectoryContentAsync()).Directories.Single(d => d.DisplayName == name);
                _app.Session.InFrame(() => ((FileBrowserGUIActions)browser.SetGuiActions()).PickDirectory(next));
            }
            var models = Run(shown.GetDirectoryContentAsync());
            Assert.Equal(new[] { "Textures" }, models.Directories.Select(d => d.DisplayName));
            var model = Assert.Single(models.Files);
            Assert.Equal((server + folder + "/Gearbox.usd", "Gearbox.usd"), (model.FullSystemPath, model.FileName));
            Assert.Empty(Run(connector.GetAllSavedUsersPerServerAsync()));

            _app.Session.Click(browser.FileBrowserGuiElement.gameObject.Button("_localDriveToggle"));
            Assert.IsNotType<OmniDirectory>(shown);
            _app.Session.InFrame(browser.CloseGUI);
        }
    }
}
