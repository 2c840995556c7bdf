using System;
using CalriNia.VeldeLin.Definitions.GeneralImportService;

namespace CalriNia.Services.CADImportService
{
    /// <summary>
    /// Functionality for importing models into the application.
    /// </summary>
    public interface ICalriNiaImporter
    {
        bool IsInitialized { get; }

        bool ObserveOnUpdate { get; }

        /// <summary>
        /// Call before StartImport. The callbacks split into completed, progress, failed and
        /// canceled, as in ICalriNiaImportProcess.Initialize.
        /// </summary>
        void Initialize(int importLayer,
                        Action<FileImportEventArgs> importCompleted,
                        Action<FileImportEventArgs> importProgress,
                        Action<FileImportEventArgs> importFailed,
                        Action<FileImportEventArgs> importCanceled);

        /// <summary>
        /// Starts a progress to import the given file.
        /// </summary>
        /// <param name="fileImportEventArgs">The file import event arguments.</param>
        void StartImport(FileImportEventArgs fileImportEventArgs);

        void ResetImporter();

        void ObserveUpdate();

        /// <summary>
        /// Cancels an active import process.
        /// </summary>
        /// <param name="id">The id of the import.</param>
        void CancelImport(int id);
    }
}
