using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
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
        public void GeneralCloudRoutesToTheS3BackendWhichUploadsListsSignsDownloadsAndDeletesOnALoopbackS3Server()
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
                cloud.PrefilterCustomServices();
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

                // Download: the router sends a file of the AWS backend to the S3 service, which fetches the pre-signed URL and
                // keeps a copy in the local download folder; a backend no service serves is not found.
                var local = new CalriNiaDirectory(CalriNiaFileIOUtilities.GetDefaultPath(DefaultPath.PersistentData));
                var finished = new List<int>();
                void OnFinished(object sender, DownloadFinishedEventArgs e) => finished.Add(e.TaskId);
                cloud.DownloadFinishedEvent += OnFinished;
                // The link is signed for HTTPS (the SDK's default); the loopback S3 server speaks plain HTTP.
                string link = "http://" + url.Substring(url.IndexOf("://") + 3);
                var shared = cloud.GetCloudFileFromUrl(PreferredCloudBackend.AWS, local, link, file.FullDisplayPath, "Spaces", "pump.txt");
                Assert.Equal(content, Run(cloud.DownloadFile(shared)));
                cloud.DownloadFinishedEvent -= OnFinished;
                Assert.Single(finished);
                Assert.Null(cloud.GetCloudFileFromUrl(PreferredCloudBackend.Azure, local, link, file.FullDisplayPath, "Spaces", "pump.txt"));

                Assert.True(Run(cloud.DeleteFileAsync(file)));
                Assert.Empty(s3.Objects);

                // A folder with a file in it: deleting the folder deletes what it holds.
                Assert.NotNull(Run(cloud.CreateBinaryFileAsync("Reports/report.txt", content, root, null)));
                var reports = Run(cloud.CreateDirectoryAsync(root, "Reports", null));
                Assert.True(Run(cloud.DeleteDirectoryAsync(reports)));
                Assert.Empty(s3.Objects);
            }
            finally
            {
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", null);
            }
        }

        [Fact]
        public void CloudDirectoryExistsAnswersItsCallbackOnceWithTheValueItReturns()
        {
            Assert.True(_app.AllServicesInitialized);
            using var s3 = new LoopbackS3Server();
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", s3.Endpoint);
            var cloud = CalnoDex.GetService<ICalriNiaGeneralCloudService>();
            Assert.True(cloud.TryGetSubService<ICalriNiaAWSService>(out var aws));
            try
            {
                cloud.PrefilterCustomServices();
                aws.SetAccessData("ares-bucket", "loopback-access-key", "loopback-secret-key");
                Assert.True(cloud.TryGetRootDirectory(PreferredCloudBackend.AWS, null, out var root, "Spaces"));

                var answers = new List<bool>();
                bool exists = Run(root.ExistsAsync((_, answer, _) => answers.Add(answer), null, false));
                Assert.Equal(new[] { exists }, answers);
            }
            finally
            {
                // The app starts without access data (the other case sets its own).
                aws.SetAccessData(null, null, null);
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", null);
            }
        }
    }
}
