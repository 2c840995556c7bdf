using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CalriNia.Ares.CadExchangerIntegration;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaImport
{
    /// <summary>
    /// FBX, OBJ and the licensed CAD formats go through EvdarexLoader, export through EvdarexExporter. Both
    /// activate the CAD SDK's licence first; the SDK's licence manager refuses every key, so an import stops
    /// with the loader's licence error and an export writes nothing and fails.
    /// </summary>
    public class EvdarexLicenceTests : IDisposable
    {
        private readonly List<(string message, LogType type)> _log = new();

        public EvdarexLicenceTests()
        {
            Application.logMessageReceivedThreaded += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceivedThreaded -= OnLog;
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            lock (_log) _log.Add((condition, type));
        }

        [Fact]
        public void Import_StopsAtTheRefusedLicence_BeforeAnyFileIsRead()
        {
            var modelImported = false;
            Action<EvdarexImportInfo> handler = _ => modelImported = true;
            EvdarexLoader.ModelImported += handler;
            try
            {
                // EvdaRexImportProcess builds the loader this way for every .fbx, .obj and licensed CAD file.
                var refusal = Assert.Throws<NotSupportedException>(() => new EvdarexLoader(Shader.Find("Mixed Reality Toolkit/Standard"), 1f, false));

                Assert.Equal("License check failed; EvdaRex will not work", refusal.Message);
                Assert.False(modelImported);
            }
            finally
            {
                EvdarexLoader.ModelImported -= handler;
            }
        }

        [Fact]
        public async Task Export_LogsTheRefusedLicence_AndWritesNoFile()
        {
            var folder = Path.Combine(Path.GetTempPath(), "cad-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var savePath = Path.Combine(folder, "scene.step");
                var exporter = new EvdarexExporter();
                await Assert.ThrowsAsync<IOException>(() => exporter.ExportModelAsync(new[] { new GameObject("Part") }, "scene.step", savePath));

                lock (_log)
                {
                    Assert.Contains(_log, entry => entry.type == LogType.Error && entry.message == "License check failed; EvdaRex will not work");
                    Assert.DoesNotContain(_log, entry => entry.message == "Export to scene.step is completed!");
                }
                Assert.False(File.Exists(savePath));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
