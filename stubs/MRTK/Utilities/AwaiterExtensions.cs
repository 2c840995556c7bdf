// Stand-in for MRTK's Microsoft.MixedReality.Toolkit.Utilities.AwaiterExtensions (async utilities): awaiting Unity yield instructions, run as coroutines on the main thread.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public static class AwaiterExtensions
    {
        public static SimpleCoroutineAwaiter GetAwaiter(this WaitUntil instruction)
        {
            var awaiter = new SimpleCoroutineAwaiter();
            RunOnMainThread(() => AsyncCoroutineRunner.Instance.StartCoroutine(Run(instruction, awaiter)));
            return awaiter;
        }

        private static IEnumerator Run(IEnumerator instruction, SimpleCoroutineAwaiter awaiter)
        {
            yield return instruction;
            awaiter.Complete();
        }

        private static void RunOnMainThread(Action action)
        {
            SynchronizationContext mainThread = Engine.MainThreadContext;
            if (Engine.IsMainThread)
                action();
            else
                mainThread.Post(_ => action(), null);
        }

        public class SimpleCoroutineAwaiter : INotifyCompletion
        {
            private bool _isDone;
            private Action _continuation;

            public bool IsCompleted => _isDone;

            /// <summary>
            /// GetResult never throws in this stub, unlike MRTK's awaiter, which rethrows an
            /// exception caught while the coroutine ran.
            /// </summary>
            public void GetResult() { }

            public void OnCompleted(Action continuation)
            {
                if (_isDone) continuation();
                else _continuation = continuation;
            }

            internal void Complete()
            {
                _isDone = true;
                var continuation = _continuation;
                _continuation = null;
                continuation?.Invoke();
            }
        }

        // The hidden object whose coroutines carry the awaited instructions.
        private sealed class AsyncCoroutineRunner : MonoBehaviour
        {
            private static AsyncCoroutineRunner _instance;

            public static AsyncCoroutineRunner Instance
            {
                get
                {
                    if (_instance == null)
                    {
                        var go = new GameObject("AsyncCoroutineRunner");
                        DontDestroyOnLoad(go);
                        _instance = go.AddComponent<AsyncCoroutineRunner>();
                    }
                    return _instance;
                }
            }
        }
    }
}
