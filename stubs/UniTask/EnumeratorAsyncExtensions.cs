// Stand-in for UniTask's Cysharp.Threading.Tasks.EnumeratorAsyncExtensions: awaiting a coroutine or yield instruction, stepped by the engine's frame loop like a coroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class EnumeratorAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter<T>(this T enumerator) where T : IEnumerator => enumerator.ToUniTask().GetAwaiter();

        public static UniTask WithCancellation(this IEnumerator enumerator, CancellationToken cancellationToken)
            => enumerator.ToUniTask(PlayerLoopTiming.Update, cancellationToken);

        /// <summary>Runs the enumerator once per frame at the timing; nested enumerators, AsyncOperations and wait instructions are waited for.</summary>
        public static UniTask ToUniTask(this IEnumerator enumerator, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled(cancellationToken);
            var source = new TaskCompletionSource<bool>();
            var stack = new Stack<IEnumerator>();
            stack.Push(enumerator);
            Func<bool> waiting = null;
            PlayerLoopHelper.AddAction(timing, () =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    source.TrySetCanceled(cancellationToken);
                    return false;
                }
                try
                {
                    if (waiting != null)
                    {
                        if (!waiting()) return true;
                        waiting = null;
                    }
                    while (stack.Count > 0)
                    {
                        var top = stack.Peek();
                        if (!top.MoveNext())
                        {
                            stack.Pop();
                            continue;
                        }
                        var current = top.Current;
                        if (current is IEnumerator nested)
                        {
                            stack.Push(nested);
                            continue;
                        }
                        waiting = WaitFor(current);
                        return true;
                    }
                    source.TrySetResult(true);
                    return false;
                }
                catch (Exception ex)
                {
                    source.TrySetException(ex);
                    return false;
                }
            });
            return new UniTask(source.Task);
        }

        /// <summary>Runs the enumerator as a coroutine of the given behaviour.</summary>
        public static UniTask ToUniTask(this IEnumerator enumerator, MonoBehaviour coroutineRunner)
        {
            var source = new TaskCompletionSource<bool>();
            coroutineRunner.StartCoroutine(Run(enumerator, source));
            return new UniTask(source.Task);
        }

        static IEnumerator Run(IEnumerator enumerator, TaskCompletionSource<bool> source)
        {
            yield return enumerator;
            source.TrySetResult(true);
        }

        static readonly FieldInfo secondsField = typeof(WaitForSeconds).GetField("m_Seconds", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        /// <summary>What one yielded value waits for: null and unknown values one frame; a wait of seconds, an AsyncOperation, the end of the frame.</summary>
        static Func<bool> WaitFor(object current)
        {
            switch (current)
            {
                case AsyncOperation operation:
                    return () => operation.isDone;
                // In this stub a wait of seconds is timed by a Stopwatch on the real clock, so
                // Time.timeScale has no effect. UniTask instead adds up Time.deltaTime each frame
                // until the seconds are reached.
                case WaitForSeconds wait:
                {
                    var seconds = secondsField != null ? Convert.ToSingle(secondsField.GetValue(wait)) : 0f;
                    var watch = Stopwatch.StartNew();
                    return () => watch.Elapsed.TotalSeconds >= seconds;
                }
                default:
                {
                    var frame = PlayerLoopHelper.FrameCount;
                    return () => PlayerLoopHelper.FrameCount != frame;
                }
            }
        }
    }
}
