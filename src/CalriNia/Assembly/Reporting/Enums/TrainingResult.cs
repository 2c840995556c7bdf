/*
 * Training outcome stored in reports; Fail is 0 and Success is 1.
 */
namespace CalriNia.Assembly.Reporting.Enums
{
    public enum TrainingResult
    {
        Fail = 0,
        Success = 1
    }
}
