using System.IO;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.ARES.Systems.MultimediaTool;
using CalriNia.ARES.Systems.MultimediaTool.ImagePlayer;
using CalriNia.Services.FileIOService;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The multimedia panel: its "load file" button opens the file browser for media files; the image picked there is added to the
    /// panel and gets an image player placed in the scene.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class MultimediaTests
    {
        private readonly AresAppFixture _app;
        public MultimediaTests(AresAppFixture app) => _app = app;

        [Fact]
        public void AnImagePickedInThePanelsFileBrowserGetsAnImagePlayer()
        {
            Assert.True(_app.AllServicesInitialized);
            var multimedia = Object.FindObjectOfType<MultimediaToolGUIMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(multimedia));
            string image = Path.Combine(_app.Root, "poster.png");
            File.WriteAllBytes(image, System.Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
            try
            {
                _app.Session.InFrame(multimedia.OpenGUI);
                _app.Session.Tick(2);
                var panel = Object.FindObjectOfType<MultimediaToolGUIElement>(true);
                System.Console.WriteLine("PANEL " + (panel != null) + " active " + panel?.gameObject.activeInHierarchy + " parent " + panel?.transform.parent?.name);
                Assert.NotNull(panel);
                _app.Session.InFrame(() => panel.transform.Find("_loadFileButton").GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>().TriggerOnClick());
                var browser = Object.FindObjectOfType<FileBrowserGuiElement>();
                Assert.NotNull(browser);

                // The user picks the image's row in the browser's list.
                var rows = (FileBrowserListItemActions)browser.GetComponentInChildren<AresScrollableList>(true).ListItemActionContainer;
                _app.Session.InFrame(() => rows.OnFileIOElementSelect(new CalriNiaFile(image, false)));
                Assert.True(_app.Session.TickUntil(() => Object.FindObjectOfType<ImageReaderUI>() != null, 10));
            }
            finally
            {
                foreach (var player in Object.FindObjectsOfType<ImageReaderUI>()) Object.Destroy(player.gameObject);
                if (Object.FindObjectOfType<FileBrowserGuiElement>() != null) _app.Session.InFrame(Object.FindObjectOfType<CalriNiaFileBrowser>().CloseGUI);
                _app.Session.InFrame(multimedia.CloseGUI);
            }
        }
    }
}
