/*
 * Declares a file import service: TryImport imports a file with optional per-call settings,
 * SetSettings stores settings per file extension, and events report start, progress, success,
 * failure and cancellation, with a separate event when no importer is found for a file.
 */
using System;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaGeneralImportService : IVeldeLinService
    {
        event EventHandler<ICalriNiaFile> ImporterNotFound;
        event EventHandler<FileImportEventArgs> ImportStarted;

        event EventHandler<FileImportEventArgs> ImportProgress;

        event EventHandler<FileImportEventArgs> ImportCompletedSuccessfully;

        event EventHandler<FileImportEventArgs> ImportFailed;

        event EventHandler<FileImportEventArgs> ImportCanceled;

        /// <summary>
        /// Import ids are integers handed out here; TryToCancelImport takes the same kind of id.
        /// </summary>
        int RegisterNextImportId();

        void SetSettings(string extension, CustomImportServiceSettings settings);

        void OnInitializationCompletedSuccessfully();
        
        void ActivateLicensedImporters(bool isEnabled);

        /// <summary>
        /// settings defaults to null, so callers may leave it out; fileImportEventArgs is an out
        /// value and so is always assigned, whatever the result.
        /// </summary>
        bool TryImport(ICalriNiaFile file, out FileImportEventArgs fileImportEventArgs, CustomImportServiceSettings settings = null);

        bool TryToCancelImport(int importId);

        void Initialize(BaseCalnoDexServiceConfiguration importServiceConfig, Type importServiceInterface);
    }
}
