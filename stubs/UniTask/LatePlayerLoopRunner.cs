// Stand-in for UniTask's player-loop hook, late part: a hidden engine object that runs the Last*/PostLateUpdate queues after every script (execution order +32000) and at the end of the frame.
using System.Collections;
using UnityEngine;

namespace Cysharp.Threading.Tasks.Internal
{
    [DefaultExecutionOrder(32000)]
    [AddComponentMenu("")]
    public sealed class LatePlayerLoopRunner : MonoBehaviour
    {
        internal static LatePlayerLoopRunner Current;

        void Awake()
        {
            Current = this;
        }

        void OnEnable() => StartCoroutine(EndOfFrame());

        void FixedUpdate() => PlayerLoopHelper.RunTiming(PlayerLoopTiming.LastFixedUpdate);

        void Update() => PlayerLoopHelper.RunTiming(PlayerLoopTiming.LastUpdate);

        void LateUpdate()
        {
            PlayerLoopHelper.RunTiming(PlayerLoopTiming.LastPreLateUpdate);
            PlayerLoopHelper.RunTiming(PlayerLoopTiming.PostLateUpdate);
        }

        IEnumerator EndOfFrame()
        {
            var wait = new WaitForEndOfFrame();
            while (true)
            {
                yield return wait;
                PlayerLoopHelper.RunTiming(PlayerLoopTiming.LastPostLateUpdate);
            }
        }

        void OnDestroy()
        {
            if (Current == this) Current = null;
        }
    }
}
