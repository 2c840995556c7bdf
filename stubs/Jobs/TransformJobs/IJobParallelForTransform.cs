// Stand-in for UnityEngine.Jobs.IJobParallelForTransform (Unity engine): a job run once per transform of a TransformAccessArray.
namespace UnityEngine.Jobs
{
    public interface IJobParallelForTransform
    {
        void Execute(int index, TransformAccess transform);
    }
}
