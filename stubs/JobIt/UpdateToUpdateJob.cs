// Stand-in for JobIt.Runtime.Abstract.UpdateToUpdateJob<T> (JobIt job scheduler): scheduled in Update, completed by the next Update.
namespace JobIt.Runtime.Abstract
{
    public abstract class UpdateToUpdateJob<T> : UpdateJob<T> where T : struct
    {
    }
}
