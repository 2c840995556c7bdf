using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class FileIOTests
    {
        private readonly AresAppFixture _app;
        public FileIOTests(AresAppFixture app) => _app = app;

        private T Run<T>(Task<T> task)
        {
            Assert.True(_app.Session.TickUntil(() => task.IsCompleted, 10), "file call did not finish");
            return task.GetAwaiter().GetResult();
        }

        // 024 maps its display paths (back-slashes) to this platform's system paths and back.
        [Fact]
        public void KnownFoldersMapToTheUserProfileAndTheirFilesAreWrittenReadRefusedAndDeleted()
        {
            Assert.True(_app.AllServicesInitialized);
            var documents = new CalriNiaDirectory(CalriNiaFileIOUtilities.GetDefaultPath(DefaultPath.Documents));
            Assert.Equal(Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE"), "documents") + "/", documents.FullSystemPath);
            Directory.CreateDirectory(documents.FullSystemPath); // the user's Documents folder, as the OS has it
            Assert.True(Run(documents.ExistsAsync(invokeInMainThread: false)));
            // A file given by its system path (as the command line names it) keeps it, and its display path maps back to it.
            var launched = new CalriNiaFile(Path.Combine(_app.Root, AresAppFixture.LauncherFiles[0]), false);
            Assert.Equal((Path.Combine(_app.Root, "pump.obj"), "pump.obj"), (launched.FullSystemPath, launched.FileName));
            Assert.Equal(launched.FullSystemPath, new CalriNiaFile(launched.FullDisplayPath).FullSystemPath);
            // The virtual known-folders directory lists the known folders that exist.
            var known = Run(((CalriNiaDirectory)CalriNiaDirectory.KNOWNFOLDERS).GetDirectoryContentAsync(invokeInMainThread: false));
            Assert.Contains(documents, known.Directories);

            byte[] content = Encoding.UTF8.GetBytes("pump assembly v1");
            Assert.NotNull(Run(documents.CreateBinaryFileAsync("pump.txt", content)));
            var file = new CalriNiaFile(@"root\knownfolders\documents\pump.txt"); // reached by its display path
            Assert.True(Run(file.ExistsAsync(invokeInMainThread: false)));
            Assert.Equal(content, Run(file.OpenBinaryAsync()));

            // A second file of the same name is refused and reported through the failure callback.
            Exception failure = null;
            Assert.Null(Run(documents.CreateBinaryFileAsync("pump.txt", content, onFileCreationFailed: (_, e, _) => failure = e, invokeInMainThread: false)));
            Assert.IsAssignableFrom<IOException>(failure);

            Assert.True(Run(file.DeleteAsync()));
            Assert.False(new CalriNiaFile(@"root\knownfolders\documents\pump.txt").Exists());
            // The known folders themselves are essential and are never deleted.
            Assert.False(Run(documents.DeleteWithResultAsync()).Success);
            Assert.True(documents.Exists());
        }

        [Fact]
        public void TheMusicKnownFolderIsEssentialAndIsNeverDeleted()
        {
            Assert.True(_app.AllServicesInitialized);
            // The display path in lower case, the form NormalizePath gives every display path on Windows.
            var music = new CalriNiaDirectory(@"root\knownfolders\music\");
            Directory.CreateDirectory(music.FullSystemPath); // the user's Music folder, as the OS has it
            var track = Path.Combine(music.FullSystemPath, "track.txt");
            File.WriteAllText(track, "song");

            Assert.False(Run(music.DeleteWithResultAsync()).Success);
            Assert.True(File.Exists(track));
        }
    }
}
