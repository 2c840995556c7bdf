// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTaskStatus: state of a UniTask.
namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus
    {
        Pending = 0,
        Succeeded = 1,
        Faulted = 2,
        Canceled = 3,
    }
}
