/*
 * Holds one row of the work-time table; ToArray returns part name, start time and work time,
 * leaving Description out.
 */
namespace CalriNia.Assembly.Reporting
{
    public struct ReportWorkTimeEntry
    {
        #region Properties

        public string PartName;
        public string StartTime;
        public string WorkTime;
        public string Description;

        #endregion

        public string[] ToArray()
        {
            return new[] { PartName, StartTime, WorkTime };
        }
    }
}
