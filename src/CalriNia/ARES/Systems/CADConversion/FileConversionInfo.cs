/*
 * Carries one conversion request: the export mapping that names the source scene file and target
 * directory, plus three public callbacks that the On... methods raise, doing nothing when a
 * callback is unset.
 */
using System;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Definitions.FileIOService;

namespace CalriNia.ARES.Systems.CADConversion
{
    public class FileConversionInfo
    {
        public ExportMapping ExportMapping;
        public Action<ExportMapping> ConversionCompleted;
        public Action<ExportMapping> ConversionFailed;
        public Action<ExportMapping> ConversionProgress;

        /// <summary>
        /// Read through ExportMapping on every access, so a null ExportMapping makes these getters
        /// throw NullReferenceException.
        /// </summary>
        public SceneFileInfo SourceFile
        {
            get { return ExportMapping.SceneFile; }
        }

        public ICalriNiaDirectory TargetDirectory
        {
            get { return ExportMapping.ExportDirectory; }
        }

        public void OnConversionCompleted(ExportMapping exportMapping)
        {
            ConversionCompleted?.Invoke(exportMapping);
        }

        public void OnConversionFailed(ExportMapping exportMapping)
        {
            ConversionFailed?.Invoke(exportMapping);
        }

        public void OnConversionProgress(ExportMapping exportMapping)
        {
            ConversionProgress?.Invoke(exportMapping);
        }
    }
}
