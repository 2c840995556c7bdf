// Stand-in for Unity.Jobs.IJobParallelFor (Unity engine): a job run once per index (here in order, on the calling thread).
namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }
}
