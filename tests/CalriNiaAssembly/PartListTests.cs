using System.IO;
using System.Linq;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Utilities;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// 004 part list: in Admin mode, the author touches the virtual parts in assembly order
    /// (each touch attaches one), then exports the sequence from the hand menu (AppManager.Export): the attachment manager
    /// writes the part list as CSV (semicolon-separated, header after two empty lines, order numbers from 1) beside the
    /// training XML.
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
            var model = AssemblyExtensionScene.AssemblyModel("AssemblySequence_Gear [v2024.0.0.0]");
            foreach (var part in new[] { "Housing", "Shaft", "Lid" }) AssemblyExtensionScene.VirtualPart(model, part);
            var data = AssemblyExtensionScene.CompleteImport(_app, model);
            AssemblyExtensionScene.SwitchMode(_app, AppMode.Admin);
            Assert.Equal(AppMode.Admin, AppManager.CurrentAppMode);
            var csvFolder = AssemblyExtensionScene.SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension.CSV);

            foreach (var part in new[] { "Shaft", "Housing", "Lid" })
            {
                var grabber = model.transform.Find(part).GetComponent<CustomGrabber>();
                grabber.TryingToManipulateStarted.Invoke(null);
                _app.Session.Tick(2);
            }
            Assert.True(_app.Session.TickUntil(() => data.AttachmentManager.AreAllAttachablesAttached, 5));
            AppManager.Instance.Export();

            var csv = Assert.Single(Directory.GetFiles(csvFolder, "*.csv"));
            var lines = File.ReadAllLines(csv);
            Assert.StartsWith("Assembly Sequence exported:;", lines[0]);
            Assert.Equal(new[] { "", "", "Timestamp;Part ID;Order Nr" }, lines[1..4]);
            Assert.Equal(new[] { "Shaft;1;", "Housing;2;", "Lid;3;" }, lines[4..].Select(l => l.Substring(l.IndexOf(';') + 1)));
        }
    }
}
