// Stand-in for UnityEngine.Jobs.IJobParallelForTransformExtensions (Unity engine): scheduling runs the job at once, in order, on the calling thread.
using Unity.Jobs;
using Unity.Jobs.LowLevel.Unsafe;

namespace UnityEngine.Jobs
{
    /// <summary>
    /// Ignores dependsOn and batchSize and returns a default handle, while Unity runs these jobs on
    /// worker threads.
    /// </summary>
    public static class IJobParallelForTransformExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, TransformAccessArray transforms, JobHandle dependsOn = default) where T : struct, IJobParallelForTransform
        {
            Run(jobData, transforms);
            return default;
        }

        public static JobHandle ScheduleReadOnly<T>(this T jobData, TransformAccessArray transforms, int batchSize, JobHandle dependsOn = default) where T : struct, IJobParallelForTransform
        {
            Run(jobData, transforms);
            return default;
        }

        public static void RunReadOnly<T>(this T jobData, TransformAccessArray transforms) where T : struct, IJobParallelForTransform => Run(jobData, transforms);

        public static void Run<T>(this T jobData, TransformAccessArray transforms) where T : struct, IJobParallelForTransform
        {
            var count = transforms.length;
            for (var i = 0; i < count; i++)
                jobData.Execute(i, new TransformAccess(transforms[i]));
            JobCompletion.Finish(ref jobData);
        }
    }
}
