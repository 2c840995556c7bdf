// Stand-in for UniTask's Cysharp.Threading.Tasks.UnityAsyncExtensions.GetCancellationTokenOnDestroy: a token canceled when the engine object is destroyed.
using System.Threading;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class CancellationTokenExtensions
    {
        public static CancellationToken GetCancellationTokenOnDestroy(this MonoBehaviour monoBehaviour) => monoBehaviour.destroyCancellationToken;

        public static CancellationToken GetCancellationTokenOnDestroy(this GameObject gameObject) => gameObject.GetAsyncDestroyTrigger().CancellationToken;

        public static CancellationToken GetCancellationTokenOnDestroy(this Component component)
            => component is MonoBehaviour mb ? mb.destroyCancellationToken : component.gameObject.GetAsyncDestroyTrigger().CancellationToken;
    }
}
