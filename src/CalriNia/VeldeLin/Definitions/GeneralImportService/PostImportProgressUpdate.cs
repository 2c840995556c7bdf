/*
 * Carries one progress, completion, failure or cancel report from a post-import procedure. The
 * import service reads Procedure to unsubscribe from it and FileImportEventArgs to continue the
 * procedure chain or end the import.
 */
using CalriNia.VeldeLin.Utilities.InterfaceUtils;

namespace CalriNia.VeldeLin.Definitions.GeneralImportService
{
    public struct PostImportProgressUpdate
    {
        public readonly ICalriNiaPostImportProcedure Procedure;
        public readonly string Key;
        public readonly float Value;
        public readonly FileImportEventArgs FileImportEventArgs;
        public readonly PostImportProgressState State;

        public PostImportProgressUpdate(ICalriNiaPostImportProcedure procedure, string key, float value, FileImportEventArgs fileImportEventArgs, PostImportProgressState state)
        {
            Procedure = procedure;
            Key = key;
            Value = value;
            FileImportEventArgs = fileImportEventArgs;
            State = state;
        }
    }
}
