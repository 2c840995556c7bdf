/*
 * Ties one running export to its request: it keeps the export mapping and the request's three
 * callbacks, and writes result file, state and progress into the conversion info of the mapping's
 * scene file.
 */
using System;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;

namespace CalriNia.ARES.Systems.CADConversion
{
    public class PeldevikExportTask
    {
        public ExportMapping ExportMapping { get; }

        /// <summary>
        /// Resolved through ExportMapping on each access.
        /// </summary>
        internal SceneFileInfo FileInfo => ExportMapping.SceneFile;

        private Action<ExportMapping> ConversionCompletionCallback { get; }
        private Action<ExportMapping> ConversionFailedCallback { get; }
        private Action<ExportMapping> ConversionProgressCallback { get; }

        public PeldevikExportTask(FileConversionInfo info)
        {
            ExportMapping = info.ExportMapping;

            // The delegates are copied once here; because delegates are immutable, handlers added
            // to the FileConversionInfo fields after this point do not reach this task.
            ConversionCompletionCallback = info.ConversionCompleted;
            ConversionFailedCallback = info.ConversionFailed;
            ConversionProgressCallback = info.ConversionProgress;
        }

        /// <summary>
        /// Results are written into the scene file's conversion info. A later ConvertFileToPeldevik
        /// call reads that info to decide whether to reuse the file.
        /// </summary>
        internal void SetConvertedFile(ICalriNiaFile file)
        {
            FileInfo.FileConversionInfo.ConvertedFile = file;
        }

        internal void UpdateConversionState(ContainerState newState)
        {
            FileInfo.FileConversionInfo.CurrentState = newState;
        }

        internal void OnConversionCompleted(ExportMapping exportMapping)
        {
            ConversionCompletionCallback?.Invoke(exportMapping);
        }

        internal void OnConversionFailed(ExportMapping exportMapping)
        {
            ConversionFailedCallback?.Invoke(exportMapping);
        }

        internal void OnConversionProgress(ExportMapping exportMapping)
        {
            ConversionProgressCallback?.Invoke(exportMapping);
        }

        public void UpdateConversionProgress(float progress)
        {
            // Progress is stored as given, with no range check or ordering.
            FileInfo.FileConversionInfo.Progress = progress;
        }
    }
}
