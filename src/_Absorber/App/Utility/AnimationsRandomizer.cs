/*
 * Plays random idle and action clips on an Animator in an endless async loop while the component
 * is enabled. Play starts the loop on a token linked to the object's destroy token, and Stop
 * cancels that token and freezes the Animator. Each tick picks an action or an idle clip from the
 * AnimationsData asset and writes its index to the matching integer parameter. It then waits for
 * the clip's length plus a random pause between minDelay and maxDelay before picking again.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.App.Utility.Animations;
using _Absorber.Infrastructure.Animations;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.App.Utility
{
    [AbsLog]
    public class AnimationsRandomizer : MonoBehaviour, IAnimationController
    {
        /// <summary>
        /// Hashed Animator parameter IDs. Each is an integer parameter that holds the chosen clip
        /// index, or -1 when that set is not in use.
        /// </summary>
        private static readonly int IdleSet = Animator.StringToHash("Idle");
        private static readonly int ActionSet = Animator.StringToHash("Action");
        [SerializeField] private Animator animator;
        [SerializeField] private AnimationsData animations;
        [SerializeField][Range(1, 30)][Tooltip("Max time(Seconds) to wait before changing animations")]private float maxDelay = 10;
        [SerializeField][Range(1, 30)][Tooltip("Min time(Seconds) to wait before changing animations")] private float minDelay = 2;
        /// <summary>
        /// Chance per tick of choosing an action rather than an idle clip; 0.25 picks an action on
        /// about one tick in four.
        /// </summary>
        [SerializeField] private float actionPercentage = 0.25f;
        
        /// <summary>
        /// Keeps Play from starting a second loop; only Stop clears it.
        /// </summary>
        private bool _isPlaying;
        private CancellationTokenSource _playSource;
        private AnimationClip _currentClip;

        private void OnEnable()
        {
            Play();
        }
        
        private void OnDisable()
        {
            Stop();
        }

        public void Play()
        {
            // Also returns when called on an inactive component; OnEnable calls Play again once it
            // is enabled.
            if (_isPlaying || !isActiveAndEnabled)
                return;
            
            _isPlaying = true;
            // Linking to destroyCancellationToken ends the loop when the object is destroyed, even
            // if Stop is never called.
            _playSource = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
            StartStateMachine(_playSource.Token).Forget();
        }

        public void Stop()
        {
            if (_playSource == null || _playSource.IsCancellationRequested)
                return;
            
            _playSource.Cancel();
            _isPlaying = false;
            // Speed 0 holds the Animator on its current frame; StartStateMachine sets it back to 1
            // on the next Play.
            animator.speed = 0;
        }

        private async UniTaskVoid StartStateMachine(CancellationToken token)
        {
            animator.speed = 1;
            
            while (!token.IsCancellationRequested)
            {
                await DoAnimationTick(token);
            }
        }
        
        private async UniTask DoAnimationTick(CancellationToken token)
        {
            //Wait for any active clips to finish
            if (_currentClip != null)
            {
                // _currentClip is still set here only when an earlier loop was cancelled mid-clip,
                // so after a restart the loop first waits for layer 0 to begin a transition.
                await UniTask.WaitUntil(() => animator.IsInTransition(0), cancellationToken: token);
            }
            
            if (token.IsCancellationRequested)
                return;

            // An actionPercentage at or below 0 never picks an action.
            bool doAction = UnityEngine.Random.Range(0f, 1f) < actionPercentage;
            AnimationsData.ClipData? clipData = doAction ? animations.GetRandomAction() : animations.GetRandomIdle();
            if (!clipData.HasValue || clipData.Value.clip == null)
            {
                Logger.Warning(this, "Invalid clip in AnimationRandomizer!");
                // With no usable clip, only the random minDelay to maxDelay pause is waited, so
                // the loop retries without spinning every frame.
                await DelayBeforeAnimation(0, token);
                return;
            }
            _currentClip = clipData.Value.clip;
            
            if (doAction)
            {
                // The other set's parameter is reset to -1 before the chosen set receives its clip
                // index.
                animator.SetInteger(IdleSet, -1);
                await PlayClipAndWait(ActionSet, clipData, token);
            }
            else
            {
                animator.SetInteger(ActionSet, -1);
                await PlayClipAndWait(IdleSet, clipData, token);
            }
            
            if (token.IsCancellationRequested)
                return;

            // Reached only when the tick finished without cancellation; a cancelled tick leaves
            // the clip set for the wait at the start of the next loop.
            _currentClip = null;
        }
        
        private async UniTask PlayClipAndWait(int animationSet, AnimationsData.ClipData? clipData, CancellationToken token = default)
        {
            if (!clipData.HasValue || clipData.Value.clip == null)
                return;
            
            animator.SetInteger(animationSet, clipData.Value.index);
            // Waits the clip length plus the random pause. A 3 second clip with minDelay 2 and
            // maxDelay 10 waits between 5 and 13 seconds.
            await DelayBeforeAnimation(clipData.Value.clip.length, token);
        }
        
        private async UniTask DelayBeforeAnimation(float delay = 0, CancellationToken token = default)
        {
            //Clamp Animation Delay
            if (delay < 0)
                delay = 0;
            
            // The delay runs in scaled time, because ignoreTimeScale is false, on the Update loop,
            // and the token cuts it short.
            await UniTask.Delay(TimeSpan.FromSeconds(UnityEngine.Random.Range(minDelay, maxDelay) + delay), false, PlayerLoopTiming.Update, token);
        }
        
        //Generated
        private static ILogger Logger => _loggerLazy.Value;

        [global::UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Swaps in a new Lazy only when a logger was already created, so the next Logger
            // access builds a fresh one.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AnimationsRandomizer>());
      }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<AnimationsRandomizer>());
    }
}
