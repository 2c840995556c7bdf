using System;
using CalriNia.VeldeLin.Definitions.GeneralImportService;

namespace CalriNia.VeldeLin.Utilities.InterfaceUtils
{
    /// <summary>
    /// A step run on an imported object after the import. It reports its end through the events.
    /// </summary>
    public interface ICalriNiaPostImportProcedure
    {
        /// <summary>
        /// Whether the remaining procedures still run when this one fails.
        /// </summary>
        bool ContinueOnFailed { get; }

        event EventHandler<PostImportProgressUpdate> PostImportProcedureCompleted;
        event EventHandler<PostImportProgressUpdate> PostImportProcedureFailed;
        event EventHandler<PostImportProgressUpdate> PostImportProcedureCanceled;

        void Execute(FileImportEventArgs args);
    }
}
