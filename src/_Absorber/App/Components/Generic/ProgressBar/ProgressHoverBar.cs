/*
 * A hover progress bar that grows a target's x scale with reported progress, or forwards progress
 * to custom processors instead. It owns a ShowHideStateMachine that drives it and reports
 * completion through onProgressComplete. As a pooled component, KillableAwake shows the bar and
 * builds a fresh state machine, and KillableDestroy resets progress, drops listeners and custom
 * processors, and hides it. An editor-time validator flags scaled children of the container.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Utility.StateMachines;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Events;
using ZLogger;
using _Absorber.Core.ObjectPool.Abstract;
using Sirenix.OdinInspector;

namespace _Absorber.App.Components.Generic.ProgressBar
{
    [AbsLog]
    public class ProgressHoverBar : SerializedMonoBehaviour, IProgress<float>, ISelfValidator, IKillableComponent
    {
        
        [SerializeField] private Transform scaleContainer;
        [SerializeField] private Transform scaleTarget;
        [SerializeField] private float showWarmTime = .25f;
        [SerializeField] private float entryTime = 1f;
        [SerializeField] private float exitTime = 1f;
        /// <summary>
        /// True if progress is full, false otherwise
        /// </summary>
        [Tooltip("True if progress is full, false otherwise")]
        public UnityEvent<ShowHideStateMachine.ShowHideState, bool> onProgressComplete = new UnityEvent<ShowHideStateMachine.ShowHideState, bool>();
        
        private ShowHideStateMachine _stateMachine;
        
        /// <summary>
        /// When set, replaces the built-in bar: Report forwards each value to these and the
        /// container stays hidden.
        /// </summary>
        private List<IProgress<float>> _customProgress;

        public MatchPosition MatchPosition { get; private set; }
        
        private void Awake()
        {
            MatchPosition = GetComponent<MatchPosition>();
        }
        
        void IKillableComponent.KillableAwake()
        {
            scaleContainer.gameObject.SetActive(true);
            InitStateMachine();
        }

        void IKillableComponent.KillableDestroy()
        {
            // Reporting zero before _customProgress is cleared lets custom processors reset too,
            // not only the built-in bar.
            Report(0F);
            _stateMachine?.Dispose();
            onProgressComplete
                .RemoveAllListeners();
            _customProgress = null;
            scaleContainer.gameObject.SetActive(false);
            
        }

        public void OnDestroy()
        {
            Report(0F);
            _stateMachine?.Dispose();
        } 

        public void SetCustomProgressProcessor(List<IProgress<float>> progress)
        {
            _customProgress = progress;
            scaleContainer.gameObject.SetActive(false);
        }

        public void InitStateMachine()
        {
            InitStateMachine(null);
        }

        private void InitStateMachine(List<IProgress<float>> progress)
        {
            if (progress != null)
            {
                SetCustomProgressProcessor(progress);
            }
            // Disposes any previous machine before replacing it, so repeated inits leave one live
            // machine; the bar itself is passed as the progress sink, and completion is forwarded
            // to onProgressComplete.
            _stateMachine?.Dispose();
            _stateMachine = new ShowHideStateMachine(entryTime, exitTime, showWarmTime, this, (state, full) => onProgressComplete.Invoke(state, full));
        }

        public void AddObserver(UnityEngine.Object observer = null)
        {
            // With no observer given, the bar registers itself; calls made before InitStateMachine
            // do nothing because the machine is null.
            if (observer == null)
            {
                observer = this;
            }
            _stateMachine?.AddObserver(observer);
        }

        public void RemoveObserver(UnityEngine.Object observer = null)
        {
            if (observer == null)
            {
                observer = this;
            }
            _stateMachine?.RemoveObserver(observer);
        }

        public void Report(float f)
        {
            if (_customProgress != null)
            {
                _customProgress.ForEach(x =>
                {
                    // Null entries in the list are skipped.
                    x?.Report(f);
                });
                return;
            }
            
            Vector3 matchScale = scaleContainer.lossyScale;
            // The x scale runs from the container's height-to-width ratio at 0 to 1 at full, and
            // Mathf.Lerp clamps f to that range. For a lossy scale of 2 by 0.2 the ratio is 0.1,
            // so 0.5 gives 0.55 and 1 gives 1.
            float newScale = Mathf.Lerp(matchScale.y / matchScale.x, 1, f);
            var localScale = scaleTarget.localScale;
            scaleTarget.localScale = new Vector3(newScale, localScale.y, localScale.z);
        }

        public void Validate(SelfValidationResult result)
        {
            if (Application.isPlaying)
            {
                return;
            }

            // Every child of the container other than itself must have unit local scale; each
            // offender gets an error with a fix that resets it to one.
            foreach (Transform t in scaleContainer.GetComponentsInChildren<Transform>())
            {
                if (t != scaleContainer && t.localScale != Vector3.one)
                {
                    result.AddError("Incorrect scale on child!").WithFix(()=> t.localScale = Vector3.one);
                }
            }
        }
        
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ProgressHoverBar>());
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // After each scene load an already built logger is swapped for a fresh lazy one.
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ProgressHoverBar>());
        }
        private static ILogger Logger => _loggerLazy.Value;
    }
}
