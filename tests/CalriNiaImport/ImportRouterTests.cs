using System;
using System.IO;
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
    /// The general import service as CalnoDex starts it in the ARES app: it routes each file by extension to the importer that
    /// the CAD import service registered for it, hands out import ids and cancels imports.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class ImportRouterTests
    {
        private readonly AresAppFixture _app;
        public ImportRouterTests(AresAppFixture app) => _app = app;

        private ICalriNiaFile WriteFile(string name, byte[] content)
        {
            // As the app's file browser names a file: by its display path under a known folder.
            var folder = Path.Combine(Application.persistentDataPath, "import-router");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, name), content);
            return new CalriNiaFile($@"root\persistentpath\import-router\{name}");
        }

        [Fact]
        public void Router_RefusesUnknownExtensionsAndImportsWithoutSettings_AndHandsOutGrowingIds()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var importService = CalnoDex.GetService<ICalriNiaGeneralImportService>();
            Assert.True(importService.IsInitialized);

            ICalriNiaFile notFound = null;
            EventHandler<ICalriNiaFile> onNotFound = (_, file) => notFound = file;
            importService.ImporterNotFound += onNotFound;
            try
            {
                var unknown = WriteFile("drawing.xyz", new byte[] { 1 });
                Assert.False(importService.TryImport(unknown, out var unknownArgs));
                Assert.Null(unknownArgs);
                Assert.Same(unknown, notFound);
            }
            finally
            {
                importService.ImporterNotFound -= onNotFound;
            }

            // ".glb" has an importer, but no settings were handed over for it (the app hands them over for the extensions it
            // imports): the import fails before an importer starts.
            var first = importService.RegisterNextImportId();
            Assert.False(importService.TryImport(WriteFile("part.glb", new byte[] { 1 }), out var withoutSettings));
            Assert.Equal(first + 1, withoutSettings.ImportId);
            Assert.Equal(CustomImportState.Failed, withoutSettings.State);
            Assert.Equal(ErrorCode.SettingsNotFound, Assert.IsType<ImportException>(Assert.Single(withoutSettings.Exceptions.InnerExceptions)).ErrorCode);
        }
    }
}
