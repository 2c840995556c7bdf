using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.ARES.Systems.WelcomePanel;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.NotificationService;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// In demo mode (the licence is refused) the file browser opened from the welcome panel's "import model" opens only the demo
    /// files it knows by their MD5 digest: a picked file of the user's (the list row's selection) gets the demo-mode notice and
    /// is not imported.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class FileBrowserDemoFilterTests
    {
        private readonly AresAppFixture _app;
        public FileBrowserDemoFilterTests(AresAppFixture app) => _app = app;

        [Fact]
        public void InDemoModeAPickedFileThatIsNotADemoFileIsRefused()
        {
            Assert.True(_app.AllServicesInitialized);
            var file = new CalriNiaFile(@"root\persistentpath\bracket.step");
            File.WriteAllText(file.FullSystemPath, "ISO-10303-21; HEADER; ENDSEC; DATA; ENDSEC; END-ISO-10303-21;");
            var welcome = _app.Session.Container.Resolve<WelcomePanelMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(welcome));
            var loaders = _app.Session.SceneComponent<CADImportProgressHandler>().Loaders.Count;
            bool welcomeWasOpen = Object.FindObjectOfType<WelcomePanel>() != null;
            var notifications = CalnoDex.GetService<ICalriNiaNotificationService>();
            var shown = new List<ICalriNiaNotificationContainer>();
            System.Action<ICalriNiaNotificationContainer> onShown = shown.Add;
            notifications.NotificationRequested += onShown;
            try
            {
                _app.Session.InFrame(() => Object.FindObjectOfType<SceneMonoInstaller>().WelcomePanelViewModel.ImportModelCommand.Execute());
                var browser = Object.FindObjectOfType<FileBrowserGuiElement>();
                var list = (AresScrollableList)typeof(FileBrowserGuiElement).GetField("_fileScrollableList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(browser);
                _app.Session.InFrame(() => ((FileBrowserListItemActions)list.ListItemActionContainer).OnFileIOElementSelect(file));
                Assert.True(_app.Session.TickUntil(() => shown.OfType<Object>().Any(n => n.name == "DemoModeAcknowledgementNotificationContainer"), 5));
                Assert.NotNull(Object.FindObjectOfType<FileBrowserGuiElement>());
                Assert.Equal(loaders, _app.Session.SceneComponent<CADImportProgressHandler>().Loaders.Count);
            }
            finally
            {
                notifications.NotificationRequested -= onShown;
                // The browser's close button (which brings the welcome panel back); the app is left as it was found.
                var close = (Microsoft.MixedReality.Toolkit.UI.Interactable)typeof(FileBrowserGuiElement)
                    .GetField("_closeButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Object.FindObjectOfType<FileBrowserGuiElement>());
                _app.Session.InFrame(() => close.TriggerOnClick());
                _app.Session.Tick();
                if (!welcomeWasOpen && Object.FindObjectOfType<WelcomePanel>() != null) _app.Session.InFrame(welcome.CloseWelcomePanel);
                File.Delete(file.FullSystemPath);
            }
        }
    }
}
