/*
 * Checks the accounts set up at start and the login check. Start-up registered the system user and
 * a guest and logged the system user in. Each account is stored in a file that does not read as
 * plain account XML. Logging in through the user management mediator accepts the right password
 * and refuses a wrong one. Login waits for the async task and, on success, for the current user to
 * switch. The finally block logs the system user back in, so later tests in the shared session run
 * as that user.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.UserManagementService;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class UserManagementTests
    {
        private readonly AresAppFixture _app;
        public UserManagementTests(AresAppFixture app) => _app = app;

        private bool Login(string user, string password)
        {
            Task<bool> login = _app.Session.UserManagementMediator.TryLoginUserAsync(user, password);
            // The login task is polled with session ticks rather than awaited.
            Assert.True(_app.Session.TickUntil(() => login.IsCompleted, 20));
            // The service hands the new user over on the main thread.
            if (login.Result) _app.Session.TickUntil(() => CurrentUserName == user, 10);
            return login.Result;
        }

        /// <summary>
        /// The null-conditional gives null when there is no current user, instead of throwing.
        /// </summary>
        private static string CurrentUserName => CalnoDex.UserManagementService.GetCurrentUser()?.Credentials.UserName;

        [Fact]
        public void SystemUserAndGuestAccountsAreKeptEncryptedOnDiskAndLoginChecksThePassword()
        {
            Assert.True(_app.AllServicesInitialized);
            var users = CalnoDex.UserManagementService;
            string systemUser = Environment.UserName;

            // At start the mediator registered the guest and the system user and logged the system user in.
            Assert.Equal(systemUser, users.GetCurrentUser().Credentials.UserName);
            string accountFile = Path.Combine(UnityEngine.Application.persistentDataPath, "UserData", systemUser, "UserData.hlad");
            Assert.True(File.Exists(accountFile));
            // The raw bytes must not contain the account element's opening tag, which shows that
            // the stored account is not plain XML.
            Assert.DoesNotContain("<UserAccount", Encoding.UTF8.GetString(File.ReadAllBytes(accountFile)));
            Assert.True(File.Exists(Path.Combine(UnityEngine.Application.persistentDataPath, "UserData", "Guest", "UserData.hlad")));

            try
            {
                Assert.True(Login("Guest", "CalriNia"));
                Assert.Equal("Guest", CurrentUserName);
                // A failed login returns false, and Login skips the wait for a user switch.
                Assert.False(Login(systemUser, "not the password"));
            }
            finally
            {
                Assert.True(Login(systemUser, "CalriNia"));
            }
            Assert.Equal(systemUser, CurrentUserName);
        }
    }
}
