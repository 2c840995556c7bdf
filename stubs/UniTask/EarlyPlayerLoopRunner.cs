// Stand-in for UniTask's player-loop hook, early part: a hidden engine object that runs the PlayerLoopTiming queues before every script of the frame (execution order -32000).
using UnityEngine;

namespace Cysharp.Threading.Tasks.Internal
{
    [DefaultExecutionOrder(-32000)]
    [AddComponentMenu("")]
    public sealed class EarlyPlayerLoopRunner : MonoBehaviour
    {
        internal static EarlyPlayerLoopRunner Current;

        void Awake()
        {
            Current = this;
            PlayerLoopHelper.Initialize();
        }

        void FixedUpdate() => PlayerLoopHelper.RunTiming(PlayerLoopTiming.FixedUpdate);

        /// <summary>
        /// All these timings run back to back in this Update, after the frame's FixedUpdate calls;
        /// UniTask instead runs Initialization, EarlyUpdate and PreUpdate in their own, earlier
        /// player-loop phases.
        /// </summary>
        void Update()
        {
            PlayerLoopHelper.RunTiming(PlayerLoopTiming.TimeUpdate);
            PlayerLoopHelper.RunTiming(PlayerLoopTiming.LastTimeUpdate);
            PlayerLoopHelper.RunTiming(PlayerLoopTiming.Initialization);
            PlayerLoopHelper.RunTiming(PlayerLoopTiming.LastInitialization);
            PlayerLoopHelper.RunTiming(PlayerLoopTiming.EarlyUpdate);
            PlayerLoopHelper.RunTiming(PlayerLoopTiming.LastEarlyUpdate);
            PlayerLoopHelper.RunTiming(PlayerLoopTiming.PreUpdate);
            PlayerLoopHelper.RunTiming(PlayerLoopTiming.LastPreUpdate);
            PlayerLoopHelper.RunTiming(PlayerLoopTiming.Update);
        }

        void LateUpdate() => PlayerLoopHelper.RunTiming(PlayerLoopTiming.PreLateUpdate);

        void OnDestroy()
        {
            if (Current == this) Current = null;
        }
    }
}
