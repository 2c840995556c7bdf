// Stand-in helper of the JobIt job scheduler: what the frame driver needs of any UpdateJob<T>.
namespace JobIt.Runtime.Impl.JobScheduler
{
    internal interface IScheduledJob
    {
        int Priority { get; }

        void StartJob();

        void EndJob();
    }
}
