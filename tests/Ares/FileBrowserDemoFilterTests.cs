using System.IO;
using System.Threading.Tasks;
using CalriNia.ARES.Systems.FileBrowser;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// In demo mode (no space licence) the file browser opens only the demo files it knows by their MD5 digest; any other
    /// file is refused.
    /// </summary>
    public class FileBrowserDemoFilterTests
    {
        [Fact]
        public async Task DemoModeRefusesAFileThatIsNotOneOfTheDemoFiles()
        {
            string path = Path.Combine(Path.GetTempPath(), "ares-demo-" + Path.GetRandomFileName() + ".step");
            await File.WriteAllTextAsync(path, "ISO-10303-21; HEADER; ENDSEC; DATA; ENDSEC; END-ISO-10303-21;");
            try
            {
                string digest = await DemoAllowedFilesFilter.ComputeMD5HashAsync(path);
                Assert.Matches("^[0-9a-f]{32}$", digest);
                Assert.False(await new DemoAllowedFilesFilter().CheckIfAllowedAsync(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
