using System;
using System.IO;
using CalriNia.Ares.Pro.Omniverse;
using CalriNia.VeldeLin.Core.Application;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.CalriNiaImport
{
    /// <summary>
    /// 019's Omniverse credential store as the ARES app binds it (SceneMonoInstaller's OmniverseConnector): one JSON file per
    /// local user, passwords protected with DPAPI. DPAPI exists on Windows only; the code does not guard it, so off Windows
    /// saving a password throws PlatformNotSupportedException before anything is stored: the list stays as loaded, no file
    /// is written, and reading or deleting an unknown user answers nothing.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class OmniverseCredentialTests
    {
        private readonly AresAppFixture _app;
        public OmniverseCredentialTests(AresAppFixture app) => _app = app;

        [Fact]
        public void SavingAPassword_OffWindows_FailsAtDpapi_AndStoresNothing()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var connector = _app.Session.Container.Resolve<OmniverseConnector>();
            const string server = "omniverse://localhost";
            Assert.Empty(connector.GetAllSavedUsersPerServerAsync().Result);

            // The store's tasks run on the thread pool: the test waits for them on its own thread and stays the engine's main thread.
            var refused = Assert.Throws<AggregateException>(() => connector.SaveCredentialsAsync(server, "anna", "secret").Wait());
            Assert.IsType<PlatformNotSupportedException>(refused.InnerException);

            Assert.Empty(connector.GetAllSavedUsersPerServerAsync().Result);
            Assert.Equal("", connector.GetLastUsedServerUrlAsync().Result);
            Assert.Null(connector.RetrievePasswordAsync(server, "anna").Result);
            connector.DeleteCredentialsAsync(server, "anna").Wait();
            var users = CalnoDex.UserManagementService;
            var file = Path.Combine(users.UserDirectoryPath, users.GetCurrentUser().Credentials.UserName, "OmniverseCredentials.json");
            Assert.False(File.Exists(file));
        }
    }
}
