using System.IO;
using System.Linq;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Utilities;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// 004 part list: in Admin mode the author touches the virtual parts of an imported assembly in assembly order (each touch
    /// attaches one), then exports the sequence from the hand menu: the attachment manager writes the part list as CSV
    /// (semicolon-separated, header after two empty lines, order numbers from 1) beside the training XML. Where only virtual
    /// parts are left unattached and one part is attached, the export attaches them (in the assembly's order) and exports again.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class PartListTests
    {
        private readonly AresAppFixture _app;
        public PartListTests(AresAppFixture app) => _app = app;

        [Fact]
        public void AdminExport_WritesThePartsInAttachOrder_AsCsv()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var csvFolder = AssemblyExtensionScene.SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension.CSV);
            AssemblyExtensionScene.AuthorTraining(_app, "AssemblySequence_Gear", "Shaft", "Housing", "Lid");

            // Named after the imported file.
            var csv = Assert.Single(Directory.GetFiles(csvFolder, "*.csv"), f => f.Contains("assemblysequence_gear", System.StringComparison.OrdinalIgnoreCase));
            var lines = File.ReadAllLines(csv);
            Assert.StartsWith("Assembly Sequence exported:;", lines[0]);
            Assert.Equal(new[] { "", "", "Timestamp;Part ID;Order Nr" }, lines[1..4]);
            Assert.Equal(new[] { "Shaft;1;", "Housing;2;", "Lid;3;" }, lines[4..].Select(l => l.Substring(l.IndexOf(';') + 1)));
        }

        [Fact]
        public void Export_WithOnlyVirtualPartsLeft_AttachesThemInTheirOrder_AndExportsTheWholeList()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var csvFolder = AssemblyExtensionScene.SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension.CSV);
            var data = AssemblyExtensionScene.AuthorTraining(_app, "AssemblySequence_Hinge", new[] { "Leaf", "Pin", "Plate" }, new[] { "Pin" });

            bool Written() => Directory.GetFiles(csvFolder, "*.csv").Any(f => f.Contains("assemblysequence_hinge", System.StringComparison.OrdinalIgnoreCase));
            Assert.True(_app.Session.TickUntil(Written, 5));
            Assert.True(data.AttachmentManager.AreAllAttachablesAttached);
            var csv = Assert.Single(Directory.GetFiles(csvFolder, "*.csv"), f => f.Contains("assemblysequence_hinge", System.StringComparison.OrdinalIgnoreCase));
            Assert.Equal(new[] { "Pin;1;", "Leaf;2;", "Plate;3;" }, File.ReadAllLines(csv)[4..].Select(l => l.Substring(l.IndexOf(';') + 1)));
        }
    }
}
