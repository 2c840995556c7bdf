// Stand-in for JobIt.Runtime.Abstract.LateUpdateToLateUpdateJob<T> (JobIt job scheduler): scheduled in LateUpdate, completed by the next LateUpdate.
namespace JobIt.Runtime.Abstract
{
    public abstract class LateUpdateToLateUpdateJob<T> : UpdateJob<T> where T : struct
    {
    }
}
