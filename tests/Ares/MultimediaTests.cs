using System.Collections.Generic;
using System.IO;
using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.ARES.Systems.MultimediaTool;
using CalriNia.ARES.Systems.MultimediaTool.ImagePlayer;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The multimedia panel: its "load file" button opens the file browser for media files; a space's saved image gets an image
    /// player placed where it was saved, showing the image.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class MultimediaTests
    {
        private readonly AresAppFixture _app;
        public MultimediaTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TheLoadButtonOpensTheBrowserAndASavedImageGetsItsPlayer()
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
                _app.Session.Tick();
                var panel = Object.FindObjectOfType<MultimediaToolGUIElement>();
                Assert.NotNull(panel);
                _app.Session.InFrame(() => panel.transform.Find("_loadFileButton").GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>().TriggerOnClick());
                Assert.NotNull(Object.FindObjectOfType<FileBrowserGuiElement>());
                _app.Session.InFrame(Object.FindObjectOfType<CalriNiaFileBrowser>().CloseGUI);

                // A space's saved media (as loading the space hands them over; saved with the file's system path): each gets its
                // player, placed as saved, showing the file's image.
                var saved = new MultimediaSaveDataItem { Path = image, OriginalPath = image, IsOpen = true, Position = new Vector3(0, 1, 2), Rotation = Quaternion.identity };
                _app.Session.InFrame(() => multimedia.LoadSavedData(new List<MultimediaSaveDataItem> { saved }));
                var player = Object.FindObjectOfType<ImageReaderUI>();
                Assert.NotNull(player);
                Assert.Equal(new Vector3(0, 1, 2), player.transform.position);
                Assert.Equal(1, player.GetComponentInChildren<UnityEngine.UI.RawImage>(true).texture?.width);
            }
            finally
            {
                _app.Session.InFrame(multimedia.DeleteAllMediaItems);
                _app.Session.InFrame(multimedia.CloseGUI);
            }
        }
    }
}
