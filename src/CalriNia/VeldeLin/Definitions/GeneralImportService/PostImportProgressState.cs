/*
 * Post-import progress states; Execute and Finished are aliases of Executing (1) and
 * FinishedSuccessfully (2).
 */
namespace CalriNia.VeldeLin.Definitions.GeneralImportService
{
    public enum PostImportProgressState
        {
            Started,
            Executing,
            FinishedSuccessfully,
            Failed,
            Canceled,
            Execute = Executing,
            Finished = FinishedSuccessfully,
        }
}
