// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTask (waiting part): Yield, NextFrame, DelayFrame, Delay (on game or real time), WaitUntil, WaitWhile; each completes on the engine's frame loop at the asked timing.
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        /// <summary>Completes when the loop next reaches the timing; the continuation then runs there.</summary>
        public static UniTask Yield() => Yield(PlayerLoopTiming.Update, CancellationToken.None);

        public static UniTask Yield(PlayerLoopTiming timing) => Yield(timing, CancellationToken.None);

        public static UniTask Yield(CancellationToken cancellationToken) => Yield(PlayerLoopTiming.Update, cancellationToken);

        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken, bool cancelImmediately = false)
            => LoopWait(timing, cancellationToken, cancelImmediately, () => true);

        /// <summary>Completes at the timing of a later frame than the current one.</summary>
        public static UniTask NextFrame() => NextFrame(PlayerLoopTiming.Update, CancellationToken.None);

        public static UniTask NextFrame(PlayerLoopTiming timing) => NextFrame(timing, CancellationToken.None);

        public static UniTask NextFrame(CancellationToken cancellationToken, bool cancelImmediately = false)
            => NextFrame(PlayerLoopTiming.Update, cancellationToken, cancelImmediately);

        public static UniTask NextFrame(PlayerLoopTiming timing, CancellationToken cancellationToken, bool cancelImmediately = false)
        {
            var start = PlayerLoopHelper.FrameCount;
            return LoopWait(timing, cancellationToken, cancelImmediately, () => PlayerLoopHelper.FrameCount != start);
        }

        public static UniTask WaitForEndOfFrame(CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => Yield(PlayerLoopTiming.LastPostLateUpdate, cancellationToken, cancelImmediately);

        public static UniTask WaitForFixedUpdate(CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => Yield(PlayerLoopTiming.LastFixedUpdate, cancellationToken, cancelImmediately);

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (delayFrameCount < 0) throw new ArgumentOutOfRangeException(nameof(delayFrameCount));
            // This stub counts frame numbers, not runs of the timing as UniTask does, so with
            // FixedUpdate, which can run several times in a frame or not at all, the wait here
            // spans rendered frames instead of fixed steps.
            var start = PlayerLoopHelper.FrameCount;
            return LoopWait(delayTiming, cancellationToken, cancelImmediately,
                () => PlayerLoopHelper.FrameCount - start >= delayFrameCount);
        }

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, delayTiming, cancellationToken, cancelImmediately);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => Delay(delayTimeSpan, ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken, cancelImmediately);

        public static UniTask Delay(int millisecondsDelay, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), delayType, delayTiming, cancellationToken, cancelImmediately);

        /// <summary>Waits the time on the clock the type names (the game's scaled or unscaled frame time, counted from the
        /// next frame on, or the real clock), then completes at the timing of the frame loop.</summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (delayTimeSpan < TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(delayTimeSpan));
            if (delayType == DelayType.Realtime)
            {
                var watch = Stopwatch.StartNew();
                return LoopWait(delayTiming, cancellationToken, cancelImmediately, () => watch.Elapsed >= delayTimeSpan);
            }
            var startFrame = UnityEngine.Time.frameCount;
            var elapsed = 0.0;
            return LoopWait(delayTiming, cancellationToken, cancelImmediately, () =>
            {
                if (UnityEngine.Time.frameCount == startFrame) return false;
                elapsed += delayType == DelayType.DeltaTime ? UnityEngine.Time.deltaTime : UnityEngine.Time.unscaledDeltaTime;
                return elapsed >= delayTimeSpan.TotalSeconds;
            });
        }

        public static UniTask WaitForSeconds(float duration, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => Delay(TimeSpan.FromSeconds(duration), ignoreTimeScale, delayTiming, cancellationToken, cancelImmediately);

        public static UniTask WaitForSeconds(int duration, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => Delay(TimeSpan.FromSeconds(duration), ignoreTimeScale, delayTiming, cancellationToken, cancelImmediately);

        /// <summary>Checks the predicate at the timing every frame and completes once it is true.</summary>
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => LoopWait(timing, cancellationToken, cancelImmediately, predicate);

        public static UniTask WaitUntil<T>(T state, Func<T, bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => LoopWait(timing, cancellationToken, cancelImmediately, () => predicate(state));

        public static UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => LoopWait(timing, cancellationToken, cancelImmediately, () => !predicate());

        public static UniTask WaitWhile<T>(T state, Func<T, bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
            => LoopWait(timing, cancellationToken, cancelImmediately, () => !predicate(state));

        /// <summary>Checks the value every frame and completes when it changes.</summary>
        public static UniTask<U> WaitUntilValueChanged<T, U>(T target, Func<T, U> monitorFunction, PlayerLoopTiming monitorTiming = PlayerLoopTiming.Update,
            System.Collections.Generic.IEqualityComparer<U> equalityComparer = null, CancellationToken cancellationToken = default, bool cancelImmediately = false)
            where T : class
        {
            var comparer = equalityComparer ?? System.Collections.Generic.EqualityComparer<U>.Default;
            var current = monitorFunction(target);
            var next = current;
            // In this stub the target is held strongly and never checked. UniTask instead cancels
            // the wait once a UnityEngine.Object target is destroyed or any other target is
            // garbage-collected.
            var wait = LoopWait(monitorTiming, cancellationToken, cancelImmediately, () =>
            {
                next = monitorFunction(target);
                return !comparer.Equals(current, next);
            });
            return new UniTask<U>(Then(wait.AsTask(), () => next));
        }

        static async Task<U> Then<U>(Task wait, Func<U> result)
        {
            await wait.ConfigureAwait(false);
            return result();
        }

        /// <summary>Registers a check run by the frame loop at the timing; the task completes (on the main thread) once it is true.</summary>
        internal static UniTask LoopWait(PlayerLoopTiming timing, CancellationToken cancellationToken, bool cancelImmediately, Func<bool> done)
        {
            if (cancellationToken.IsCancellationRequested) return FromCanceled(cancellationToken);
            var source = new TaskCompletionSource<bool>();
            CancellationTokenRegistration registration = default;
            if (cancelImmediately && cancellationToken.CanBeCanceled)
            {
                registration = cancellationToken.Register(() => source.TrySetCanceled(cancellationToken));
            }
            PlayerLoopHelper.AddAction(timing, () =>
            {
                if (source.Task.IsCompleted)
                {
                    registration.Dispose();
                    return false;
                }
                if (cancellationToken.IsCancellationRequested)
                {
                    registration.Dispose();
                    source.TrySetCanceled(cancellationToken);
                    return false;
                }
                bool finished;
                try
                {
                    finished = done();
                }
                catch (Exception ex)
                {
                    registration.Dispose();
                    source.TrySetException(ex);
                    return false;
                }
                if (!finished) return true;
                registration.Dispose();
                source.TrySetResult(true);
                return false;
            });
            return new UniTask(source.Task);
        }
    }
}
