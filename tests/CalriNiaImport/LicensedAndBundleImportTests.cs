using System;
using System.Collections.Generic;
using System.IO;
using CalriNia.Ares.CadExchangerIntegration;
using CalriNia.ARES.Systems.Import.CADImport;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaImport
{
    /// <summary>
    /// Imports through the import service that CalnoDex starts, for the two importers that end at a stand-in:
    /// - the 15 licensed CAD formats: the CAD import service registers them on the EvdaRex importer at start; only a licence
    ///   change (035 CADFileImporter on LicensingService.SpaceLicenseChanged) switches them, and the refusing RLM licence
    ///   server raises none. A STEP file is taken by the EvdaRex importer and stops at the CAD SDK's refused licence; no model
    ///   is imported, so the metadata extraction, which runs only on EvdarexLoader.ModelImported, never starts.
    /// - an asset bundle, imported through its ".manifest": the importer reads the bundle beside it (the path without its last
    ///   extension) and hands the bytes to the engine, which cannot read Unity's bundle format and, as Unity does for bytes
    ///   it cannot read, finishes the load with no bundle; no model is placed.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class LicensedAndBundleImportTests
    {
        private readonly AresAppFixture _app;
        public LicensedAndBundleImportTests(AresAppFixture app) => _app = app;

        private ICalriNiaGeneralImportService ImportServiceWithSettingsFor(string extension)
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var importService = CalnoDex.GetService<ICalriNiaGeneralImportService>();
            importService.SetSettings(extension, new CADImportSettings(Quaternion.identity, Vector2.one, true, Vector3.one));
            return importService;
        }

        [Fact]
        public void StepFile_GoesToTheCadSdkImporter_AndFailsAtItsRefusedLicence_SoNoMetadataIsExtracted()
        {
            var importService = ImportServiceWithSettingsFor(".step");
            var file = new CalriNiaFile(@"root\persistentpath\gearbox.step");
            File.WriteAllText(file.FullSystemPath, "ISO-10303-21;\nEND-ISO-10303-21;\n");

            var failed = new List<FileImportEventArgs>();
            var notFound = false;
            var modelImported = false;
            var licenceErrors = 0;
            EventHandler<FileImportEventArgs> onFailed = (_, a) => failed.Add(a);
            EventHandler<ICalriNiaFile> onNotFound = (_, _) => notFound = true;
            Action<EvdarexImportInfo> onModelImported = _ => modelImported = true;
            Application.LogCallback onLog = (message, _, type) =>
            {
                if (type == LogType.Exception && message.Contains("License check failed; EvdaRex will not work")) licenceErrors++;
            };
            importService.ImportFailed += onFailed;
            importService.ImporterNotFound += onNotFound;
            EvdarexLoader.ModelImported += onModelImported;
            Application.logMessageReceivedThreaded += onLog;
            try
            {
                Assert.True(importService.TryImport(file, out var args));
                Assert.True(_app.Session.TickUntil(() => failed.Contains(args), 20));

                Assert.False(notFound);
                Assert.Equal(1, licenceErrors);
                Assert.Empty(args.RootGameObjects);
                Assert.False(modelImported);
            }
            finally
            {
                importService.ImportFailed -= onFailed;
                importService.ImporterNotFound -= onNotFound;
                EvdarexLoader.ModelImported -= onModelImported;
                Application.logMessageReceivedThreaded -= onLog;
            }
        }

        [Fact]
        public void Manifest_HandsTheBundleBesideItToTheEngine()
        {
            var importService = ImportServiceWithSettingsFor(".manifest");
            var manifest = new CalriNiaFile(@"root\persistentpath\AssemblySequence_Pump.manifest");
            File.WriteAllText(manifest.FullSystemPath, "ManifestFileVersion: 0\n");
            File.WriteAllBytes(manifest.FullSystemPath.Substring(0, manifest.FullSystemPath.LastIndexOf('.')), new byte[] { 0x55, 0x6E, 0x69, 0x74, 0x79, 0x46, 0x53 });

            var log = new List<string>();
            FileImportEventArgs completed = null;
            EventHandler<FileImportEventArgs> onCompleted = (_, a) => completed = a;
            Application.LogCallback onLog = (message, _, _) => { lock (log) log.Add(message); };
            importService.ImportCompletedSuccessfully += onCompleted;
            Application.logMessageReceivedThreaded += onLog;
            try
            {
                Assert.True(importService.TryImport(manifest, out var args));
                Assert.True(_app.Session.TickUntil(() => { lock (log) return log.Exists(m => m.StartsWith("AssetBundle could not be loaded from memory")); }, 20));
                _app.Session.Tick(3);

                lock (log) Assert.DoesNotContain(log, m => m.Contains(nameof(FileNotFoundException)));
                Assert.Null(completed);
                Assert.Empty(args.RootGameObjects);
            }
            finally
            {
                importService.ImportCompletedSuccessfully -= onCompleted;
                Application.logMessageReceivedThreaded -= onLog;
            }
        }
    }
}
