// Stand-in for Unity.Jobs.JobHandle (Unity engine): handle of a scheduled job; jobs run inline when scheduled, so every handle is complete.
using Unity.Collections;

namespace Unity.Jobs
{
    public struct JobHandle
    {
        public bool IsCompleted => true;

        public void Complete()
        {
        }

        public static void CompleteAll(ref JobHandle job0, ref JobHandle job1)
        {
        }

        public static void CompleteAll(NativeArray<JobHandle> jobs)
        {
        }

        public static void ScheduleBatchedJobs()
        {
        }

        public static JobHandle CombineDependencies(JobHandle job0, JobHandle job1) => default;

        public static JobHandle CombineDependencies(JobHandle job0, JobHandle job1, JobHandle job2) => default;

        public static JobHandle CombineDependencies(NativeArray<JobHandle> jobs) => default;

        public static bool CheckFenceIsDependencyOrDidSyncFence(JobHandle jobHandle, JobHandle dependsOn) => true;
    }
}
