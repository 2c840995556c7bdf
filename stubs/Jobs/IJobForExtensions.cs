// Stand-in for Unity.Jobs.IJobForExtensions (Unity engine): Schedule/ScheduleParallel/Run execute every index at once, in order.
using Unity.Jobs.LowLevel.Unsafe;

namespace Unity.Jobs
{
    /// <summary>
    /// Ignores the dependency and the batch count, while Unity instead queues these jobs on worker
    /// threads.
    /// </summary>
    public static class IJobForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, JobHandle dependency) where T : struct, IJobFor
        {
            Run(jobData, arrayLength);
            return default;
        }

        public static JobHandle ScheduleParallel<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependency) where T : struct, IJobFor
        {
            Run(jobData, arrayLength);
            return default;
        }

        public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobFor
        {
            for (var i = 0; i < arrayLength; i++)
                jobData.Execute(i);
            JobCompletion.Finish(ref jobData);
        }
    }
}
