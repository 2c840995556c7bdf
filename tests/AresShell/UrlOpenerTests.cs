using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>The scene's link opener hands the link to the platform exactly as given.</summary>
    [Collection(AresAppCollection.Name)]
    public class UrlOpenerTests
    {
        private readonly AresAppFixture _app;
        public UrlOpenerTests(AresAppFixture app) => _app = app;

        [Fact]
        public void OpenUrlHandsTheLinkToThePlatformUnchanged()
        {
            Assert.True(_app.AllServicesInitialized);
            var opener = Object.FindObjectOfType<URLOpener>();
            const string url = "http://127.0.0.1:9/help/Getting Started.html?lang=de#top";
            var logged = new System.Collections.Concurrent.ConcurrentQueue<string>();
            // The platform's URL handler (the engine stand-in) logs what it was asked to open.
            void OnLog(string condition, string stackTrace, LogType type) => logged.Enqueue(condition);
            Application.logMessageReceivedThreaded += OnLog;
            try
            {
                opener.OpenURL(url);
                Assert.Contains("Application.OpenURL: " + url, logged);
            }
            finally
            {
                Application.logMessageReceivedThreaded -= OnLog;
            }
        }
    }
}
