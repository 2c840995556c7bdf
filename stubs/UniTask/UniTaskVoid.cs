// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTaskVoid: the result type of fire-and-forget async methods.
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        /// <summary>The method already runs on its own; exceptions go to UniTaskScheduler.</summary>
        public void Forget()
        {
        }
    }
}
