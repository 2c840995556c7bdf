// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTask (engine part): WaitForEndOfFrame through a MonoBehaviour's coroutine, as UniTask does.
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        /// <summary>Completes at the end of the frame (after rendering in the engine), run by a coroutine of the given behaviour.</summary>
        public static UniTask WaitForEndOfFrame(MonoBehaviour coroutineRunner, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (cancellationToken.IsCancellationRequested) return FromCanceled(cancellationToken);
            var source = new TaskCompletionSource<bool>();
            if (cancellationToken.CanBeCanceled)
            {
                cancellationToken.Register(() => source.TrySetCanceled(cancellationToken));
            }
            if (coroutineRunner == null || !coroutineRunner.isActiveAndEnabled)
            {
                return WaitForEndOfFrame(cancellationToken, cancelImmediately);
            }
            coroutineRunner.StartCoroutine(EndOfFrame(source));
            return new UniTask(source.Task);
        }

        static IEnumerator EndOfFrame(TaskCompletionSource<bool> source)
        {
            yield return new WaitForEndOfFrame();
            source.TrySetResult(true);
        }
    }
}
