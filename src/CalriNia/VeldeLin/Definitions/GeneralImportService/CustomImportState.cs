/*
 * Import states numbered 0 to 8 in declaration order; Cancelled is an alias of Canceled, which is
 * 5.
 */
namespace CalriNia.VeldeLin.Definitions.GeneralImportService
{
    public enum CustomImportState
    {
        Started,
        Executing,
        ProcedureExecuting,
        FinishedSuccess,
        Failed,
        Canceled,
        Setup,
        Importing,
        InProgress,
        Cancelled = Canceled,
    }
}
