// Stand-in for Unity.Jobs.IJobParallelForExtensions (Unity engine): Schedule and Run execute every index at once, in order.
using Unity.Jobs.LowLevel.Unsafe;

namespace Unity.Jobs
{
    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelFor
        {
            Run(jobData, arrayLength);
            return default;
        }

        public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobParallelFor
        {
            for (var i = 0; i < arrayLength; i++)
                jobData.Execute(i);
            JobCompletion.Finish(ref jobData);
        }
    }
}
