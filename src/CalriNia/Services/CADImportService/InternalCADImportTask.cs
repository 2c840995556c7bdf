using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.GeneralImportService;

namespace CalriNia.Services.CADImportService
{
    /// <summary>
    /// Internal class holding the fundamental structure a CAD import task needs 
    /// </summary>
    internal class InternalCADImportTask
    {
        internal readonly FileImportEventArgs ImportArguments;

        internal readonly ICalriNiaImporter Importer;

        /// <summary>
        /// Pairs one import's arguments with the importer that handles them. Both are fixed after
        /// construction.
        /// </summary>
        public InternalCADImportTask(FileImportEventArgs importArguments, ICalriNiaImporter importer)
        {
            ImportArguments = importArguments;
            Importer = importer;
        }

        /// <summary>
        /// Starts the import with the assigned importer
        /// </summary>
        public void StartImportTask()
        {
            CalnoDex.DebugLog("Starting PELDEVIK Import...", this);

            // Nothing is returned here. For BaseImporter subclasses, the outcome arrives through
            // the callbacks set in Initialize.
            Importer.StartImport(ImportArguments);
        }
    }
}
