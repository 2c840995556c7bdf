using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class CloudStorageTests
    {
        private readonly AresAppFixture _app;
        public CloudStorageTests(AresAppFixture app) => _app = app;

        private T Run<T>(Task<T> task)
        {
            Assert.True(_app.Session.TickUntil(() => task.IsCompleted, 30), "cloud call did not finish");
            return task.GetAwaiter().GetResult();
        }

        [Fact]
        public void GeneralCloudRoutesToTheS3BackendWhichUploadsListsSignsAndDeletesOnALoopbackS3Server()
        {
            Assert.True(_app.AllServicesInitialized);
            using var s3 = new LoopbackS3Server();
            // The AWS SDK takes the S3 endpoint from the environment; an IP endpoint is addressed path-style.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", s3.Endpoint);
            try
            {
                var cloud = CalnoDex.GetService<ICalriNiaGeneralCloudService>();
                Assert.True(cloud.TryGetSubService<ICalriNiaAWSService>(out var aws));
                // As the ARES cloud mediator does on start: the router's list of backends is built (despite its name, no licence check).
                cloud.InitializeOperatingSystemAndLicense();
                Assert.False(cloud.IsReadyToUse(PreferredCloudBackend.AWS)); // no access data yet
                aws.SetAccessData("ares-bucket", "loopback-access-key", "loopback-secret-key");
                Assert.True(cloud.IsReadyToUse(PreferredCloudBackend.AWS));

                Assert.True(cloud.TryGetRootDirectory(PreferredCloudBackend.AWS, null, out var root, "Spaces"));
                int progress = 0;
                void OnProgress(object sender, UploadProgressEventArgs e) => progress++;
                cloud.UploadProgressUpdateEvent += OnProgress;
                byte[] content = Encoding.UTF8.GetBytes("pump assembly v1");
                var file = Run(cloud.CreateBinaryFileAsync("pump.txt", content, root, null));
                cloud.UploadProgressUpdateEvent -= OnProgress;
                Assert.NotNull(file);
                Assert.True(progress > 0);
                Assert.Equal(content, s3.Objects["ares-bucket/CalriNia/Spaces/pump.txt"]);

                var listing = Run(cloud.GetDirectoryContentAsync(root));
                Assert.Equal(new[] { "pump.txt" }, listing.Files.Select(f => f.DisplayName.Split('/').Last()));

                string url = cloud.CreateDownloadURL(file, 60);
                Assert.Contains("127.0.0.1:" + new Uri(s3.Endpoint).Port + "/ares-bucket/CalriNia/Spaces/pump.txt?", url);
                Assert.Contains("X-Amz-Signature=", url);

                Assert.True(Run(cloud.DeleteFileAsync(file)));
                Assert.Empty(s3.Objects);
            }
            finally
            {
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", null);
            }
        }
    }
}
