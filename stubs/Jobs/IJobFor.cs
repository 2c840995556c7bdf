// Stand-in for Unity.Jobs.IJobFor (Unity engine): a job run once per index.
namespace Unity.Jobs
{
    public interface IJobFor
    {
        void Execute(int index);
    }
}
