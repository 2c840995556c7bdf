using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.Ares.Pro.Omniverse;
using CalriNia.Omniverse;
using Xunit;

namespace Tests.CalriNiaImport
{
    /// <summary>
    /// Browsing an Omniverse server as the Pro features do: the client the connector creates, and the server's
    /// folders as ICalriNiaDirectory. The server is the native omniclient stand-in, serving a local folder.
    /// </summary>
    public class OmniverseBrowsingTests
    {
        [Fact]
        public async Task Directory_ListsTheServerFolder_AsSubFoldersAndFiles()
        {
            var root = Path.Combine(Path.GetTempPath(), "omni-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Textures"));
            File.WriteAllBytes(Path.Combine(root, "Gearbox.usd"), new byte[42]);
            try
            {
                // OmniverseConnector.OnEnable creates the client this way.
                using var client = new OmniClient(logLevel: LogLevel.Warning, cb: (_, _) => { }, null);
                var serverUrl = "omniverse://localhost";
                var directory = new OmniDirectory(client, root, serverUrl);

                var content = await directory.GetDirectoryContentAsync();

                Assert.Equal(new[] { "Textures" }, content.Directories.Select(d => d.FileName));
                var file = Assert.Single(content.Files);
                Assert.Equal("Gearbox.usd", file.FileName);
                Assert.Equal(serverUrl + root + "/Gearbox.usd", file.FullSystemPath);

                // A missing folder answers as the server does: no content.
                Assert.Null(await new OmniDirectory(client, root + "/Missing", serverUrl).GetDirectoryContentAsync());
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
