// Stand-in for Unity.Jobs.IJob (Unity engine): a single-run job.
namespace Unity.Jobs
{
    public interface IJob
    {
        void Execute();
    }
}
