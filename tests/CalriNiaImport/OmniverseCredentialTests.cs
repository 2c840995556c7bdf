using System;
using System.IO;
using System.Threading.Tasks;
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

        // The store's work may resume on the main thread: frames run until a task ends, and its fault is thrown as Wait throws it.
        private T Await<T>(Task<T> task)
        {
            Await((Task)task);
            return task.Result;
        }

        private void Await(Task task)
        {
            Assert.True(_app.Session.TickUntil(() => task.IsCompleted, 10));
            task.Wait();
        }

        [Fact]
        public void SavingAPassword_OffWindows_FailsAtDpapi_AndStoresNothing()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var connector = _app.Session.Container.Resolve<OmniverseConnector>();
            const string server = "omniverse://localhost";
            Assert.Empty(Await(connector.GetAllSavedUsersPerServerAsync()));

            var refused = Assert.Throws<AggregateException>(() => Await(connector.SaveCredentialsAsync(server, "anna", "secret")));
            Assert.IsType<PlatformNotSupportedException>(refused.InnerException);

            Assert.Empty(Await(connector.GetAllSavedUsersPerServerAsync()));
            Assert.Equal("", Await(connector.GetLastUsedServerUrlAsync()));
            Assert.Null(Await(connector.RetrievePasswordAsync(server, "anna")));
            Await(connector.DeleteCredentialsAsync(server, "anna"));
            var users = CalnoDex.UserManagementService;
            var file = Path.Combine(users.UserDirectoryPath, users.GetCurrentUser().Credentials.UserName, "OmniverseCredentials.json");
            Assert.False(File.Exists(file));
        }
    }
}
