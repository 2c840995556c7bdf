using System.Threading.Tasks;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.VersionChecker;
using Cysharp.Threading.Tasks;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The version check asks the product manifest (its URL set to the fixture's loopback server) for the variant the app runs
    /// as ("ARES" under ISAR on-premise) and publishes the online version on the welcome model; only a different version counts
    /// as new, and a failed request, an empty body or a manifest without the variant is no new version.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class VersionCheckTests
    {
        private readonly AresAppFixture _app;
        public VersionCheckTests(AresAppFixture app) => _app = app;

        private bool Check(int status, string manifest)
        {
            _app.VersionServer.Serve(status, manifest);
            Task<bool> check = _app.Session.Container.Resolve<VersionCheckerMediator>().CheckIfNewVersionAvailableAsync().AsTask();
            Assert.True(_app.Session.TickUntil(() => check.IsCompleted, 10));
            return check.Result;
        }

        private static string Manifest(string aresVersion) =>
            "{\"AresProduct\":[{\"ProductVersion\":\"7.0\",\"ProductType\":\"ARESPro\"},{\"ProductVersion\":\"" + aresVersion + "\",\"ProductType\":\"ARES\"}]}";

        [Fact]
        public void ADifferentOnlineVersionOfTheAppsVariantIsNewAndPublished()
        {
            Assert.True(_app.AllServicesInitialized);
            var welcome = _app.Session.Container.Resolve<WelcomeModel>();
            string local = UnityEngine.Application.version;

            Assert.True(Check(200, Manifest("9.1")));
            Assert.Equal("9.1", welcome.AvailableOnlineVersion);
            Assert.Equal("9.1", welcome.Version);

            // The running version: published, but not new.
            Assert.False(Check(200, Manifest(local)));
            Assert.Equal(local, welcome.AvailableOnlineVersion);
            Assert.Equal("9.1", welcome.Version);
        }

        [Fact]
        public void AFailedRequestOrAManifestWithoutTheVariantIsNoNewVersion()
        {
            Assert.True(_app.AllServicesInitialized);
            Assert.False(Check(500, Manifest("9.2")));
            Assert.False(Check(200, ""));
            Assert.False(Check(200, "{\"AresProduct\":[{\"ProductVersion\":\"9.3\",\"ProductType\":\"ARESCloud\"}]}"));
        }
    }
}
