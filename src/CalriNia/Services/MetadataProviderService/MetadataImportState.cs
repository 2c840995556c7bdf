/*
 * Stages and outcomes a metadata import can report, from processing and parsing through upload;
 * Undefined is -1, so Processing is 0.
 */
namespace CalriNia.Services.MetadataProviderService
{
    public enum MetadataImportState { Undefined = -1, Processing, Loading, Receiving, Parsed, Failed, None, Loaded, Received, Ready, Confirmed,
        Pending,
        Imported,
        Processed,
        Transformed,
        Exported,
        Finished,
        FinishedWithWarnings,
        Aborted,
        Invalid,
        MetadataDisabled,
        NotAvailable,
        Removed,
        UploadPending,
        UploadInProgress,
        Uploaded,
        UploadFailed,
    }
}
