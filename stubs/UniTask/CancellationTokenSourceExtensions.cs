// Stand-in for UniTask's Cysharp.Threading.Tasks.CancellationTokenSourceExtensions: CancelAfterSlim (cancel after a delay) and
// RegisterRaiseCancelOnDestroy (cancel when a component's object is destroyed).
using System;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class CancellationTokenSourceExtensions
    {
        public static IDisposable CancelAfterSlim(this CancellationTokenSource cts, int millisecondsDelay, DelayType delayType = DelayType.DeltaTime,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update)
            => CancelAfterSlim(cts, TimeSpan.FromMilliseconds(millisecondsDelay), delayType, delayTiming);

        public static IDisposable CancelAfterSlim(this CancellationTokenSource cts, TimeSpan delayTimeSpan, DelayType delayType = DelayType.DeltaTime,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update)
        {
            var stop = new CancellationTokenSource();
            UniTask.Delay(delayTimeSpan, delayType, delayTiming, stop.Token).ContinueWith(() =>
            {
                try
                {
                    cts.Cancel();
                }
                catch (ObjectDisposedException)
                {
                }
            }).Forget();
            // Disposing this source does not cancel its token, so cts is still canceled after the
            // delay; in UniTask, disposing the returned object stops the pending cancel.
            return stop;
        }

        public static void RegisterRaiseCancelOnDestroy(this CancellationTokenSource cts, Component component)
        {
            component.GetCancellationTokenOnDestroy().Register(() =>
            {
                try
                {
                    cts.Cancel();
                }
                catch (ObjectDisposedException)
                {
                }
            });
        }
    }
}
