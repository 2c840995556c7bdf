using CalriNia.Services.MultiUser;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class MultiUserCloudTests
    {
        private readonly AresAppFixture _app;
        public MultiUserCloudTests(AresAppFixture app) => _app = app;

        [Fact]
        public void CloudModeConnectsThroughPhotonAndReportsThatTheCloudCannotBeReached()
        {
            Assert.True(_app.AllServicesInitialized);
            var multiUser = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
            Assert.Equal(MultiUserMode.Uninitialized, multiUser.Mode); // no mode yet: the app's session panels pick one

            // As the cloud session panel does: the Photon session handler connects with the configured server settings;
            // the Photon cloud is out of reach, so the connection fails and the service marks the cloud as lost.
            multiUser.ChangeMode(MultiUserMode.Cloud);
            Assert.Equal(ConnectionState.CloudConnecting, multiUser.ConnectionState);
            Assert.True(_app.Session.TickUntil(() => multiUser.MultiUserModel.IsPhotonConnectionLost, 10));
            Assert.Equal(MultiUserMode.Cloud, multiUser.Mode);
            Assert.False(multiUser.IsInSession);
        }
    }
}
