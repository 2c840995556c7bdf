/*
 * Turns a conversion request into a peldevik file in the request's target directory by one of
 * three paths. A source that is already a peldevik file, or whose scene file holds a completed
 * conversion, goes through StartConversionAsync on a Task.Run thread. That path copies the
 * existing result into the target directory or reuses it in place, and when the result file is
 * gone it clears the conversion info and queues the request back into ConvertFileToPeldevik. Any
 * other source is exported by a new PeldevikExporter, whose events find the request again through
 * the export args in the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Peldevik;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Definitions.SceneManagement;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using UnityEngine;

namespace CalriNia.ARES.Systems.CADConversion
{
    /// <summary>
    /// Produces peldevik files for scene files. Each export started here stays in the dictionary, keyed
    /// by its export args, until the exporter reports completion.
    /// </summary>
    public class PeldevikConverter
    {
        /// <summary>
        /// Sent as PeldevikCompressionVersion in every export's PeldevikVersion.
        /// </summary>
        private int _compressionVersion = 1;

        /// <summary>
        /// Post-incremented per export, so the first export gets id 0, the next 1, and so on.
        /// </summary>
        private int _exportTaskIdCounter = 0;

        private readonly Dictionary<PeldevikExportArgs, PeldevikExportTask> _exportTaskDictionary =
            new Dictionary<PeldevikExportArgs, PeldevikExportTask>();

        public void ConvertFileToPeldevik(FileConversionInfo conversionData)
        {
            SceneFileInfo sceneFileInfo = conversionData.SourceFile;

            // A source already in peldevik form is recorded as its own completed conversion and copied
            // rather than exported.
            if (sceneFileInfo.Extension == ".peldevik")
            {
                // The extension check above is an exact, case-sensitive match, so ".PELDEVIK" is
                // not treated as an existing peldevik file.
                CopyPeldevikToTargetFolder(conversionData);
                return;
            }

            // A previous completed conversion is reused rather than exported again;
            // StartConversionAsync still checks that its file exists.
            if (sceneFileInfo.HasConversionInfo && sceneFileInfo.FileConversionInfo.CurrentState == ContainerState.Completed)
            {
                Task.Run(async () => await StartConversionAsync(conversionData));
                return;
            }

            ExportFileToPeldeVik(conversionData);
        }

        private void ExportFileToPeldeVik(FileConversionInfo conversionData)
        {
            SceneFileInfo sceneFileInfo = conversionData.SourceFile;
            sceneFileInfo.ResetConversionInfo();

            SourceImportStates states = sceneFileInfo.LocalModelData.OriginalStates;

            string peldevikFileName = sceneFileInfo.LocalModelData.ImportArgs.File.FileName;
            // The output name is the imported file's name without extension, e.g. "Engine.step"
            // becomes "Engine".
            peldevikFileName = System.IO.Path.GetFileNameWithoutExtension(peldevikFileName);

            var directory = conversionData.TargetDirectory;

            // The name may be shortened in place to fit the target path; when that is not possible
            // the request fails through its callback and no export starts.
            if (!CalriNiaFileIOUtilities.TryShortenFileNameIfTooLong(directory.FullSystemPath, ref peldevikFileName))
            {
                conversionData.OnConversionFailed(conversionData.ExportMapping);
                return;
            }

            PeldevikVersion peldevikVersion = new PeldevikVersion()
                { PeldevikCompressionVersion = _compressionVersion };

            var uniqueExportId = _exportTaskIdCounter++;

            // The args carry the scene's root GameObjects, the version, the unique id, the
            // original import states, the target directory and the file name, and also serve as
            // the dictionary key the exporter events use.
            PeldevikExportArgs exportArguments = new PeldevikExportArgs(sceneFileInfo.LocalModelData.Roots.Select(t => t.gameObject).ToArray(),
                    peldevikVersion, uniqueExportId, states, directory, peldevikFileName);


            var exportTask = new PeldevikExportTask(conversionData);
            _exportTaskDictionary.Add(exportArguments, exportTask);

            // Handlers are attached before StartProcessing, since events raised before
            // subscription would reach no handler.
            PeldevikExporter exporter = new PeldevikExporter();
            exporter.Completed += PeldevikExporter_Completed;
            exporter.ProgressUpdated += PeldevikExporter_ProgressUpdated;
            exporter.Failed += PeldevikExporter_Failed;
            exporter.StartProcessing(exportArguments);
        }


        private void CopyPeldevikToTargetFolder(FileConversionInfo info)
        {
            var sceneFileInfo = info.SourceFile;
            var conversionResult = new FileConversionProgressInfo
            {
                ConvertedFile = sceneFileInfo.LocalModelData.ImportArgs.File,
                Progress = 1,
                CurrentState = ContainerState.Completed
            };
            // The source file itself is recorded as a completed conversion at full progress, so
            // StartConversionAsync treats it like an earlier export result.
            sceneFileInfo.AddConversionInfo(conversionResult);
            Task.Run(async () => await StartConversionAsync(info));
        }

        private async Task StartConversionAsync(FileConversionInfo info)
        {
            var sceneFileInfo = info.SourceFile;
            // A missing result file clears the conversion info, and the whole request is retried
            // through ConvertFileToPeldevik on the CalnoDex action queue.
            if (!await sceneFileInfo.FileConversionInfo
                    .ConvertedFile.ExistsAsync())
            {
                sceneFileInfo.AddConversionInfo(null);
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    ConvertFileToPeldevik(info);
                });
                return;
            }

            await LoadExistingFileAsync(info);
            return;
        }

        private async Task LoadExistingFileAsync(FileConversionInfo info)
        {
            var sceneFileInfo = info.SourceFile;
            var file = sceneFileInfo.FileConversionInfo.ConvertedFile;
            var existingDirectory = file.GetDirectory();

            var targetDirectory = info.TargetDirectory;

            // When the result already sits in the target directory, compared by display path, no
            // copy is made and completion is reported at once.
            if (targetDirectory.FullDisplayPath == existingDirectory.FullDisplayPath)
            {
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    info.OnConversionCompleted(info.ExportMapping);
                });
                return;
            }

            var fileName = file.DisplayName;

            if (!CalriNiaFileIOUtilities.TryShortenFileNameIfTooLong(targetDirectory.FullSystemPath, ref fileName))
            {
                info.OnConversionFailed(info.ExportMapping);
                return;
            }

            var binary = await file.OpenBinaryAsync();

            // The copy is written from the original's bytes and becomes the scene file's
            // ConvertedFile, e.g. a result in folder A requested for folder B leaves ConvertedFile
            // pointing at the new copy in B.
            var copyFile = await targetDirectory.CreateBinaryFileAsync(fileName, binary);
            sceneFileInfo.FileConversionInfo.ConvertedFile = copyFile;
            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                info.OnConversionCompleted(info.ExportMapping);
            });
        }

        private void PeldevikExporter_Failed(PeldevikExportArgs args)
        {
            // The indexer throws KeyNotFoundException if these args were never registered by
            // ExportFileToPeldeVik.
            PeldevikExportTask exportTask = _exportTaskDictionary[args];
            CalnoDex.DebugLogError($"Export task failed: {exportTask.FileInfo}", this);
            exportTask.OnConversionFailed(exportTask.ExportMapping);
        }

        private void PeldevikExporter_ProgressUpdated(PeldevikExportArgs args)
        {
            PeldevikExportTask exportTask = _exportTaskDictionary[args];
            // The exporter's progress is copied into the scene file's conversion info before
            // notifying, so listeners can read it from there.
            exportTask.UpdateConversionProgress(args.ProcessingStateInformation.Progress);
            exportTask.OnConversionProgress(exportTask.ExportMapping);
        }

        private void PeldevikExporter_Completed(PeldevikExportArgs args)
        {
            PeldevikExportTask exportTask = _exportTaskDictionary[args];
            // The result file and Completed state are stored before the callback runs, and the
            // entry is removed only after the callback returns.
            exportTask.SetConvertedFile(args.ResultFile);
            exportTask.UpdateConversionState(ContainerState.Completed);
            exportTask.OnConversionCompleted(exportTask.ExportMapping);
            _exportTaskDictionary.Remove(args);
        }
    }
}
