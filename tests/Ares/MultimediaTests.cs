using System.Collections.Generic;
using System.IO;
using CalriNia.VeldeLin.Core.Application;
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

        [Fact]
        public void ASavedPortraitImageWithAnUppercaseExtensionGetsItsImagePlayerWhereSavedAndFitsWhenTurned()
        {
            Assert.True(_app.AllServicesInitialized);
            var multimedia = Object.FindObjectOfType<MultimediaToolGUIMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(multimedia));
            // A 1 x 2 pixel PNG.
            string image = Path.Combine(_app.Root, "PORTRAIT.PNG");
            File.WriteAllBytes(image, System.Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAACCAYAAACZgbYnAAAAEElEQVR4nGP4z8DwnwFEAAAT9gP9uKbxygAAAABJRU5ErkJggg=="));
            var root = CalnoDex.AppWorldService.MultimediaRoot.transform;
            var rootPosition = root.localPosition;
            try
            {
                _app.Session.InFrame(multimedia.OpenGUI);
                // The saved pose is relative to the multimedia root, which stands away from the world's origin here.
                _app.Session.InFrame(() => root.localPosition = rootPosition + new Vector3(1, 0, 0));
                var saved = new MultimediaSaveDataItem { Path = image, OriginalPath = image, IsOpen = true, Position = new Vector3(0, 1, 2), Rotation = Quaternion.identity };
                _app.Session.InFrame(() => multimedia.LoadSavedData(new List<MultimediaSaveDataItem> { saved }));
                var player = Object.FindObjectOfType<ImageReaderUI>();
                Assert.NotNull(player);
                Assert.Equal(new Vector3(0, 1, 2), player.transform.localPosition);

                // Turned by 90 degrees, the portrait image is scaled by its aspect (1/2) to fit where it stood.
                _app.Session.InFrame(player.OnRotate);
                Assert.Equal(0.5f, player.transform.Find("_viewerPanelObject").localScale.x, 4);
            }
            finally
            {
                _app.Session.InFrame(multimedia.DeleteAllMediaItems);
                _app.Session.InFrame(multimedia.CloseGUI);
                _app.Session.InFrame(() => root.localPosition = rootPosition);
            }
        }
    }
}
