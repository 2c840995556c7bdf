using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.Ares.Pro.Omniverse;
using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Player.Ares;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Definitions.FileIOService;
using Tests.Ares;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// Browsing an Omniverse server from the file browser window that the hierarchy window's "load object" opens: its Omniverse
    /// toggle (offered once licensed: the test begins behind the gate) shows the login form; the server, e-mail and password entered
    /// and the login pressed, the form shows its in-progress text and, logged in to the server (the omniclient stand-in, serving this
    /// machine's folders), the window shows the server's root, whose folders a pick opens down to a folder of models; a model picked
    /// there is downloaded and appears in the space; the local-drive toggle leaves the server. The login's credentials are not kept
    /// off Windows (the credential store needs DPAPI).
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
        public void LoggedInThroughTheBrowsersOmniverseForm_TheBrowserShowsTheServersFoldersAndAPickedModelAppearsInTheSpace()
        {
            Assert.True(_app.AllServicesInitialized);
            var folder = Path.Combine(_app.Root, "Omniverse");
            Directory.CreateDirectory(Path.Combine(folder, "Textures"));
            File.WriteAllText(Path.Combine(folder, "Valve.gltf"), ImportedModel.Gltf());
            var browser = UnityEngine.Object.FindObjectOfType<CalriNiaFileBrowser>(true);
            ICalriNiaDirectory Shown() => (ICalriNiaDirectory)SerializedData.Get(browser, "_currentDirectory");
            SceneFileInfo model = null;
            try
            {
                HandMenuBar.Press(_app, "hierarchyMenuAction_RightHand");
                _app.Session.Click(UnityEngine.Object.FindObjectOfType<SpaceManagerGuiElement>().gameObject.Button("_loadObjectButton"));
                Assert.True(_app.Session.TickUntil(() => UnityEngine.Object.FindObjectOfType<FileBrowserGuiElement>() != null, 5));
                // The lists the window is filling (each folder shown is listed over frames; one still filling when the window closes
                // throws on the closed window in a later test).
                int filling = 0;
                browser.FileBrowserGuiElement.OneFileLoadedAndReady += (done, _) => filling += done ? -1 : 1;
                // Licensed, the window offers its Omniverse toggle and lets the user switch folders (demo mode disables both).
                browser.GUIElementGUIController.SetOmniverseToggleEnabled(true);
                browser.DisableSwitchDirectories = false;
                _app.Session.Click(browser.FileBrowserGuiElement.gameObject.Button("_omniverseToggle"));
                var form = browser.FileBrowserGuiElement.OmniverseLoginPanel;
                Assert.True(form.activeInHierarchy);
                UnityEngine.GameObject Part(string name) => form.transform.Find(name).gameObject;
                const string server = "omniverse://localhost";
                Part("_serverUrlInputField").GetComponent<TMPro.TMP_InputField>().text = server;
                Part("_emailInputField").GetComponent<TMPro.TMP_InputField>().text = "ada";
                Part("_passwordInputField").GetComponent<TMPro.TMP_InputField>().text = "secret";
                _app.Session.Click(form.transform.Find("LoginButton"));
                Assert.True(Part("_loggingInProgressText").activeSelf);
                Assert.True(_app.Session.TickUntil(() => Shown() is OmniDirectory, 5));
                Assert.False(form.activeSelf);

                foreach (var name in folder.Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    // A folder row's pick, as the window's list hands it to the browser.
                    var next = Run(Shown().GetDirectoryContentAsync()).Directories.Single(d => d.DisplayName == name);
                    _app.Session.InFrame(() => ((FileBrowserGUIActions)browser.SetGuiActions()).PickDirectory(next));
                }
                var models = Run(Shown().GetDirectoryContentAsync());
                Assert.Equal(new[] { "Textures" }, models.Directories.Select(d => d.DisplayName));
                var file = Assert.Single(models.Files);
                Assert.Equal((server + folder + "/Valve.gltf", "Valve.gltf"), (file.FullSystemPath, file.FileName));
                // A folder gone from the server since it was listed: its listing fails, and the failure callback the window
                // passes hears why.
                Directory.Delete(Path.Combine(folder, "Textures"));
                Exception failure = null;
                Assert.Null(Run(models.Directories.Single().GetDirectoryContentAsync(null, (_, e, _) => failure = e)));
                Assert.NotNull(failure);
                Assert.Empty(Run(_app.Session.Container.Resolve<OmniverseConnector>().GetAllSavedUsersPerServerAsync()));

                // The model row's pick, as the browser hands it on once licensed (demo mode refuses files off its allow-list): the
                // model is downloaded and imported into the space.
                var picked = (Action<ICalriNiaFile>)typeof(CalriNiaFileBrowser).GetField("FilePicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(browser);
                var (loader, id) = ImportedModel.Load(_app, file, () => picked(file));
                model = ImportedModel.Confirm(_app, loader, id);
                Assert.NotNull(model.Part("Housing"));

                _app.Session.Click(browser.FileBrowserGuiElement.gameObject.Button("_localDriveToggle"));
                Assert.IsNotType<OmniDirectory>(Shown());
                Assert.True(_app.Session.TickUntil(() => filling <= 0, 10));
            }
            finally
            {
                if (model != null) _app.Session.InFrame(() => _app.Session.SceneComponent<SceneViewManager>().DeleteModel(model));
                _app.Session.TickUntil(() => model?.LocalModelData.Roots[0] == null, 10);
                _app.Session.InFrame(browser.CloseGUI);
                _app.Session.InFrame(_app.Session.SceneComponent<SpaceManagerMediator>().CloseGUI);
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.HandMenu.HandMenubarMediator>().CloseGUI();
            }
        }
    }
}
