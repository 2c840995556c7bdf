using System;
using System.IO;
using System.Threading;
using SFB;
using Tests.CalriNiaServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The application menu's "save log" button asks for a folder and copies the player log there under a dated name;
    /// clicks less than two seconds apart are ignored.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class PlayerLogSaverTests
    {
        private readonly AresAppFixture _app;
        public PlayerLogSaverTests(AresAppFixture app) => _app = app;

        [Fact]
        public void SaveLogCopiesThePlayerLogIntoTheChosenFolderOnceForTwoQuickClicks()
        {
            Assert.True(_app.AllServicesInitialized);
            var button = UnityEngine.Object.FindObjectOfType<SaveLogButton>().GetComponent<Button>();
            string folder = Directory.CreateDirectory(Path.Combine(_app.Root, "LogExport")).FullName;
            int asked = 0;
            var previous = StandaloneFileBrowser.Answer;
            StandaloneFileBrowser.Answer = request =>
            {
                if (request.Kind != DialogKind.OpenFolder) return previous?.Invoke(request);
                Interlocked.Increment(ref asked);
                return new[] { folder };
            };
            try
            {
                // The mediator ignores clicks within two seconds of its start or of the last accepted click.
                _app.Session.TickUntil(() => false, 2.1);
                button.onClick.Invoke();
                button.onClick.Invoke();
                Assert.True(_app.Session.TickUntil(() => Directory.GetFiles(folder).Length > 0, 10));
                _app.Session.Tick(3);

                Assert.Equal(1, asked);
                string copy = Assert.Single(Directory.GetFiles(folder));
                Assert.Matches(@"CalriniaSpace_Log_\d\d_\d\d_\d{4}_\d\d_\d\d_\d\d\.log$", copy);
                // The copy is written off the main thread: read it once the copying has let go of it.
                string text = null;
                Assert.True(_app.Session.TickUntil(() => { try { text = File.ReadAllText(copy); return true; } catch (IOException) { return false; } }, 10));
                Assert.Contains("ARES: starting in", text);
            }
            finally
            {
                StandaloneFileBrowser.Answer = previous;
            }
        }
    }
}
