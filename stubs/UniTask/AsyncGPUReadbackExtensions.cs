// Stand-in for UniTask's awaiting of UnityEngine.Rendering.AsyncGPUReadbackRequest: polled by the frame loop until done.
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Rendering;

namespace Cysharp.Threading.Tasks
{
    public static class AsyncGPUReadbackExtensions
    {
        public static UniTask<AsyncGPUReadbackRequest>.Awaiter GetAwaiter(this AsyncGPUReadbackRequest request) => request.ToUniTask().GetAwaiter();

        public static UniTask<AsyncGPUReadbackRequest> WithCancellation(this AsyncGPUReadbackRequest request, CancellationToken cancellationToken)
            => request.ToUniTask(PlayerLoopTiming.Update, cancellationToken);

        public static UniTask<AsyncGPUReadbackRequest> ToUniTask(this AsyncGPUReadbackRequest request, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (request.done) return UniTask.FromResult(request);
            if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled<AsyncGPUReadbackRequest>(cancellationToken);
            var source = new TaskCompletionSource<AsyncGPUReadbackRequest>();
            if (cancelImmediately && cancellationToken.CanBeCanceled) cancellationToken.Register(() => source.TrySetCanceled(cancellationToken));
            PlayerLoopHelper.AddAction(timing, () =>
            {
                if (source.Task.IsCompleted) return false;
                if (cancellationToken.IsCancellationRequested)
                {
                    source.TrySetCanceled(cancellationToken);
                    return false;
                }
                request.Update();
                if (!request.done) return true;
                // A done request is returned even when hasError is set; UniTask instead completes
                // the task with an exception when the readback has an error.
                source.TrySetResult(request);
                return false;
            });
            return new UniTask<AsyncGPUReadbackRequest>(source.Task);
        }
    }
}
