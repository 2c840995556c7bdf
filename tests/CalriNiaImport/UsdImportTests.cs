/*
 * Checks that USD imports started through the general import service run in the order they were
 * queued, and that both a failure and a cancel pass control on to the next import in the queue.
 * Each test first sets import settings for ".usda", writes two files that contain only a USD
 * header, and starts both imports back to back. It then ticks the shared session until the
 * service's events report each import's outcome, and inspects the event order, the internal state
 * identifier and what is left in the texture cache. Event and log handlers are removed in finally,
 * because the import service outlives the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CalriNia.ARES.Systems.Import.CADImport;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaImport
{
    /// <summary>
    /// USD files go one at a time through the USD importer's queue. Each import gets its own texture cache under
    /// temporaryCachePath/Omniverse_Cache; opening the stage needs the native USD library, which the stand-in does not have,
    /// so each import is reported failed, its cache is removed and the queue goes on with the next file.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class UsdImportTests
    {
        /// <summary>
        /// The app and its import service are shared by every test in the collection.
        /// </summary>
        private readonly AresAppFixture _app;
        public UsdImportTests(AresAppFixture app) => _app = app;

        [Fact]
        public void QueuedUsdImports_FailAtTheStageOpen_AndLeaveNoCacheBehind()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var importService = CalnoDex.GetService<ICalriNiaGeneralImportService>();
            // TryImport needs settings for the file's extension; these values are the same as
            // those the other import tests use.
            importService.SetSettings(".usda", new CADImportSettings(Quaternion.identity, Vector2.one, true, Vector3.one));

            var failed = new List<FileImportEventArgs>();
            EventHandler<FileImportEventArgs> onFailed = (_, a) => failed.Add(a);
            importService.ImportFailed += onFailed;
            try
            {
                var first = new CalriNiaFile(@"root\persistentpath\bridge.usda");
                var second = new CalriNiaFile(@"root\persistentpath\crane.usda");
                // The files exist and carry a valid header, so the import gets as far as opening
                // the stage before it fails.
                File.WriteAllText(first.FullSystemPath, "#usda 1.0\n");
                File.WriteAllText(second.FullSystemPath, "#usda 1.0\n");

                Assert.True(importService.TryImport(first, out var firstArgs));
                // Both calls are accepted at once, and the second import waits in the queue behind
                // the first.
                Assert.True(importService.TryImport(second, out var secondArgs));
                Assert.True(_app.Session.TickUntil(() => failed.Contains(firstArgs) && failed.Contains(secondArgs), 20));

                // The order of the failed list shows that the second import ran only after the
                // first had finished.
                Assert.Equal(new[] { firstArgs, secondArgs }, failed);
                Assert.Equal("Loading failed", firstArgs.CurrentInternalStateIdentifier);
                Assert.Equal(CustomImportState.Failed, secondArgs.State);
                var cache = Path.Combine(Application.temporaryCachePath, "Omniverse_Cache");
                // When Omniverse_Cache was never created, the empty array stands in for it, so the
                // check passes either way.
                Assert.Empty(Directory.Exists(cache) ? Directory.GetDirectories(cache) : Array.Empty<string>());
            }
            finally
            {
                importService.ImportFailed -= onFailed;
            }
        }

        [Fact]
        public void CancelingTheRunningUsdImport_StartsTheQueuedOne()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var importService = CalnoDex.GetService<ICalriNiaGeneralImportService>();
            importService.SetSettings(".usda", new CADImportSettings(Quaternion.identity, Vector2.one, true, Vector3.one));

            var canceled = new List<FileImportEventArgs>();
            var failed = new List<FileImportEventArgs>();
            var exceptions = new List<string>();
            EventHandler<FileImportEventArgs> onCanceled = (_, a) => canceled.Add(a);
            EventHandler<FileImportEventArgs> onFailed = (_, a) => failed.Add(a);
            Application.LogCallback onLog = (message, _, type) => { if (type == LogType.Exception) lock (exceptions) exceptions.Add(message); };
            importService.ImportCanceled += onCanceled;
            importService.ImportFailed += onFailed;
            Application.logMessageReceivedThreaded += onLog;
            try
            {
                var first = new CalriNiaFile(@"root\persistentpath\hoist.usda");
                var second = new CalriNiaFile(@"root\persistentpath\winch.usda");
                File.WriteAllText(first.FullSystemPath, "#usda 1.0\n");
                File.WriteAllText(second.FullSystemPath, "#usda 1.0\n");

                Assert.True(importService.TryImport(first, out var firstArgs));
                Assert.True(importService.TryImport(second, out var secondArgs));
                // The first import is canceled by its id right after both are queued, and the call
                // returns true.
                Assert.True(importService.TryToCancelImport(firstArgs.ImportId));
                Assert.True(_app.Session.TickUntil(() => canceled.Contains(firstArgs) && failed.Contains(secondArgs), 20));
                // One extra frame lets any exception raised after the cancel reach the log before
                // the check below; the return value is ignored.
                _app.Session.TickUntil(() => false, 1);

                Assert.Equal(new[] { firstArgs }, canceled);
                Assert.Equal(new[] { secondArgs }, failed);
                Assert.Equal("Loading failed", secondArgs.CurrentInternalStateIdentifier);
                lock (exceptions) Assert.Empty(exceptions);
            }
            finally
            {
                // The canceled import's routine stops before it removes its texture cache folder.
                var cache = Path.Combine(Application.temporaryCachePath, "Omniverse_Cache");
                // The pattern matches only the canceled file's cache folders, whose names begin
                // with its name; winch's cache is removed when that import fails.
                foreach (var folder in Directory.Exists(cache) ? Directory.GetDirectories(cache, "hoist_*") : Array.Empty<string>())
                    Directory.Delete(folder, true);
                importService.ImportCanceled -= onCanceled;
                importService.ImportFailed -= onFailed;
                Application.logMessageReceivedThreaded -= onLog;
            }
        }
    }
}
