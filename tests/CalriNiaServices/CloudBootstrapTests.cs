using System.Threading.Tasks;
using CalriNia.Services.AWSService;
using CalriNia.VeldeLin.Definitions.Serialization;
using Xunit;

namespace Tests.CalriNiaServices
{
    /// <summary>
    /// The cloud bootstrap (002's CloudHandler, as the session QR code manager and the scene exporters make it) in the running
    /// app, whose AWS endpoints and instance-metadata address point at a loopback port nothing serves: EC2 and S3 cannot be
    /// reached, so the handler takes the code's fallback.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class CloudBootstrapTests
    {
        private readonly AresAppFixture _app;
        public CloudBootstrapTests(AresAppFixture app) => _app = app;

        [Fact]
        public async Task UnreachableCloudLeavesNoConfigurationAndTheCredentialsUntouched()
        {
            Assert.True(_app.AllServicesInitialized);
            var handler = new CloudHandler();
            await handler.LoadCloudConfigurationAsync();
            Assert.Null(handler.CloudConfiguration);

            var credentials = new BucketCredentials { AwsUserId = "unset", S3BucketPrefix = "unset" };
            await handler.GetAwsBucketCredentialsAsync(credentials);
            Assert.Equal("unset", credentials.AwsUserId);
            Assert.Equal("unset", credentials.S3BucketPrefix);
        }
    }
}
