/*
 * Success is 0, so an unassigned value of this enum reads as Success.
 */
namespace CalriNia.VeldeLin.Definitions.FileIOService
{
    public enum IOResultSuccessState
    {
        Success,
        Failure,
        Pending
    }
}
