// Stand-in for UniTask's awaiting of UnityEngine.Networking.UnityWebRequestAsyncOperation: completes with the request, throws UnityWebRequestException on failure, aborts it on cancellation.
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public static class UnityWebRequestAsyncExtensions
    {
        public static UniTask<UnityWebRequest>.Awaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();

        public static UniTask<UnityWebRequest> WithCancellation(this UnityWebRequestAsyncOperation asyncOperation, CancellationToken cancellationToken,
            bool cancelImmediately = false)
            => asyncOperation.ToUniTask(null, PlayerLoopTiming.Update, cancellationToken, cancelImmediately);

        public static UniTask<UnityWebRequest> ToUniTask(this UnityWebRequestAsyncOperation asyncOperation, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (asyncOperation == null) throw new ArgumentNullException(nameof(asyncOperation));
            var request = asyncOperation.webRequest;
            if (cancellationToken.IsCancellationRequested)
            {
                request.Abort();
                return UniTask.FromCanceled<UnityWebRequest>(cancellationToken);
            }
            if (asyncOperation.isDone) return Finish(request);
            return new UniTask<UnityWebRequest>(Await(asyncOperation, request, progress, timing, cancellationToken, cancelImmediately));
        }

        static async Task<UnityWebRequest> Await(UnityWebRequestAsyncOperation operation, UnityWebRequest request, IProgress<float> progress,
            PlayerLoopTiming timing, CancellationToken cancellationToken, bool cancelImmediately)
        {
            try
            {
                await UnityAsyncExtensions.Await(operation, progress, timing, cancellationToken, cancelImmediately).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                request.Abort();
                throw;
            }
            return await Finish(request);
        }

        static UniTask<UnityWebRequest> Finish(UnityWebRequest request)
        {
            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError
                                                                        || request.result == UnityWebRequest.Result.DataProcessingError)
            {
                return UniTask.FromException<UnityWebRequest>(new UnityWebRequestException(request));
            }
            return UniTask.FromResult(request);
        }
    }
}
