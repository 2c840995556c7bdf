// Stand-in for UniTask's Cysharp.Threading.Tasks.Triggers.AsyncDestroyTrigger: a hidden component whose token is canceled in OnDestroy.
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks.Triggers
{
    [DisallowMultipleComponent]
    public sealed class AsyncDestroyTrigger : MonoBehaviour
    {
        readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public CancellationToken CancellationToken => cancellationTokenSource.Token;

        /// <summary>
        /// Unity runs OnDestroy only for objects that were once active, so in this stub a
        /// never-active object's token is never canceled; UniTask also watches for that case.
        /// </summary>
        void OnDestroy()
        {
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
        }
    }

    public static class AsyncTriggerExtensions
    {
        public static AsyncDestroyTrigger GetAsyncDestroyTrigger(this GameObject gameObject)
        {
            var trigger = gameObject.GetComponent<AsyncDestroyTrigger>();
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<AsyncDestroyTrigger>();
                trigger.hideFlags = HideFlags.HideInInspector;
            }
            return trigger;
        }

        public static AsyncDestroyTrigger GetAsyncDestroyTrigger(this Component component) => component.gameObject.GetAsyncDestroyTrigger();
    }
}
