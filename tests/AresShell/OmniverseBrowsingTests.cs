using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CalriNia.Ares.Pro.Omniverse;
using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.Omniverse;
using CalriNia.VeldeLin.Definitions.FileIOService;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// Browsing an Omniverse server from the file browser: its Omniverse toggle (offered once licensed: the test begins behind the
    /// gate) asks for a login; logged in to the server (the omniclient stand-in, serving this machine's folders), the browser
    /// shows the server's root, whose folders a pick opens down to a folder of models. The login's credentials are not kept off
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
            // The actions the browser's window calls (its Omniverse toggle, a folder row's pick), and the folder it shows.
            var actions = (FileBrowserGUIActions)browser.SetGuiActions();
            ICalriNiaDirectory Shown() => (ICalriNiaDirectory)typeof(CalriNiaFileBrowser)
                .GetProperty("CurrentDirectory", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(browser);

            // Licensed, the browser lets the user switch folders (the scene view sets it so for a licensed app: demo mode keeps it to
            // the demo files).
            browser.DisableSwitchDirectories = false;
            _app.Session.InFrame(actions.EnterOmniverse);
            // The login panel's login: the server, the user's name and password.
            const string server = "omniverse://localhost";
            var connector = _app.Session.Container.Resolve<OmniverseConnector>();
            connector.ServerUrl = server;
            connector.Client.Credentials = new Credentials { UserName = "ada", Password = "secret" };
            connector.Client.SignOut(server);
            connector.Client.Reconnect(server);
            Assert.True(_app.Session.TickUntil(() => Shown() is OmniDirectory, 5));

            foreach (var name in folder.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                var next = Run(Shown().GetDirectoryContentAsync()).Directories.Single(d => d.DisplayName == name);
                _app.Session.InFrame(() => actions.PickDirectory(next));
            }
            var models = Run(Shown().GetDirectoryContentAsync());
            Assert.Equal(new[] { "Textures" }, models.Directories.Select(d => d.DisplayName));
            var model = Assert.Single(models.Files);
            Assert.Equal((server + folder + "/Gearbox.usd", "Gearbox.usd"), (model.FullSystemPath, model.FileName));
            Assert.Empty(Run(connector.GetAllSavedUsersPerServerAsync()));

            _app.Session.InFrame(actions.ExitOmniverse);
        }
    }
}
