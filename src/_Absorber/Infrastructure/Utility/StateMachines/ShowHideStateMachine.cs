/*
 * Reference-counted show/hide animation. The first observer added starts a transition to Shown,
 * and removing the last starts one back to Hidden, each after a warmup delay that the opposite
 * call cancels. States are one-hot bits walked in the cycle Hidden, Entering, Shown, Exiting, so a
 * transition is two forward shifts and a cancel is one backward shift. Progress gets 0 to 1 over
 * time, and OnProgressComplete hears each state change, with true for transition steps and false
 * for cancels and the initial report.
 */
#nullable enable

using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using UnityEngine;
using ZLogger;
using Object = UnityEngine.Object;

namespace _Absorber.Infrastructure.Utility.StateMachines
{
    public class ShowHideStateMachine : IDisposable
    {
        /// <summary>
        /// Each value is one bit, so ShiftState moves to a neighbouring state with a single bit
        /// shift.
        /// </summary>
        public enum ShowHideState : byte
        {
            Hidden  = 0b0001,
            Entering = 0b0010,
            Shown   = 0b0100,
            Exiting = 0b1000
        }
        
        #region Fields

        /// <summary>
        /// _activeShift is true between a transition's two shifts, while in Entering or Exiting;
        /// _inWarmup covers the delay before the first shift. CancelTransition uses both to decide
        /// whether to revert.
        /// </summary>
        private CancellationTokenSource _cts;
        bool _activeShift;
        bool _inWarmup;
        
        public float EntryTime { get; private set; }
        public float ExitTime { get; private set; }
        public float WarmupTime { get; private set; }
        public ShowHideState State { get; private set; }
        public IProgress<float> Progress { get; private set; }
        public Action<ShowHideState, bool> OnProgressComplete;

        readonly System.Collections.Generic.HashSet<Object> _observers = new System.Collections.Generic.HashSet<Object>();

        #endregion
        
        #region Constructor
        
        /// <summary>
        /// Times are in seconds. Both callbacks fire at once with 0 and (Hidden, false), so
        /// listeners start in the hidden configuration.
        /// </summary>
        public ShowHideStateMachine(float entryTime = 1, float exitTime = 1, float warmupTime = 0.25f,  IProgress<float> progressCallback = null, Action<ShowHideState, bool> onProgressComplete = null)
        {
            State = ShowHideState.Hidden;
            EntryTime = entryTime;
            ExitTime = exitTime;
            WarmupTime = warmupTime;
            _cts = new CancellationTokenSource();
            Progress = progressCallback;
            Progress?.Report(0);
            OnProgressComplete = onProgressComplete;
            OnProgressComplete?.Invoke(ShowHideState.Hidden, false);

        }


        #endregion

        #region Methods

        /// <summary>
        /// Only the first observer triggers work. Adding during an exit reverts Exiting to Shown,
        /// so no new entry starts; adding while Hidden starts the entry. The set ignores a
        /// duplicate observer.
        /// </summary>
        public void AddObserver(Object observer)
        {
            // Cancel any exits
            if (_observers.Count == 0)
            {
                if(State == ShowHideState.Exiting || _inWarmup)
                    CancelTransition();
                if(State == ShowHideState.Hidden)
                    TransitionState(ShowHideState.Shown, EntryTime).Forget();
            }
            _observers.Add(observer);
        }
        /// <summary>
        /// Removing an unknown observer still runs the hide logic when the set is empty. Cancelling
        /// an entry reverts Entering to Hidden, so an exit starts only from Shown.
        /// </summary>
        public void RemoveObserver(Object observer)
        {
            _observers.Remove(observer);
            if(_observers.Count != 0)
                return;
            // Cancel any entries
            if(State == ShowHideState.Entering || _inWarmup)
                CancelTransition();
            if(State == ShowHideState.Shown)
                TransitionState(ShowHideState.Hidden, ExitTime).Forget();
        }

        #endregion
        
        #region Control Methods
        
        /// <summary>
        /// Any running transition is cancelled before the validity check, so a refused request
        /// still stops it. Requests from or to Entering or Exiting are refused with a warning.
        /// </summary>
        async UniTaskVoid TransitionState(ShowHideState state, float transitionTime)
        {
            // Cancel any transitions that are ongoing
            if (!_cts.IsCancellationRequested)
                _cts.Cancel();
            // Now reset the cts
            _cts = new CancellationTokenSource();
            // Don't jump to invalid states
            switch (State)
            {
                case ShowHideState.Entering:
                case ShowHideState.Exiting:
                case var _ when state == ShowHideState.Entering || state == ShowHideState.Exiting:
                    Logger.ZLogWarning($"Attempted to enter an invalid state!");
                    return;
            }
            // Get the direction
            var isIncreasing = (byte)State < (byte)state;
            // Enter the warmup
            _inWarmup = true;
            // The warmup uses unscaled time, while the progress loop below uses Time.deltaTime, so
            // time scale affects only the transition itself.
            await UniTask.Delay(TimeSpan.FromSeconds(WarmupTime), true, PlayerLoopTiming.Update, _cts.Token);
            // Exit if cancelled
            if(_cts.Token.IsCancellationRequested)
                return;
            // Set the warmup
            _inWarmup = false;
            // Set transition state
            _activeShift = true;
            // A forward shift always heads toward the target because of the cycle: Hidden becomes
            // Entering, and Shown becomes Exiting.
            ShiftState(true);
            // State is set, so do the level progress logic
            var timer = 0f;
            var initProgress = isIncreasing ? 0 : 1;
            Progress?.Report(initProgress);
            OnProgressComplete?.Invoke(State, true);
            // Progress counts down when hiding: with transitionTime 2, after 0.5 s it reports 1 -
            // 0.25 = 0.75. A transitionTime of 0 skips the loop and finishes at once.
            while (timer < transitionTime && !_cts.Token.IsCancellationRequested)
            {
                await UniTask.NextFrame(_cts.Token);
                if(_cts.Token.IsCancellationRequested)
                    return;
                timer += Time.deltaTime;
                Progress?.Report(Mathf.Clamp01(Mathf.Abs(initProgress - timer / transitionTime)));
            }
            // Exit on cancel
            if(_cts.Token.IsCancellationRequested)
                return;
            // Clear transition state on complete
            ShiftState(true);
            _activeShift = false;
            Progress?.Report(isIncreasing ? 1 : 0);
            OnProgressComplete?.Invoke(State, true);
        }

        /// <summary>
        /// With no shift started (idle or only warming up), State is left alone and only reported.
        /// Mid-shift it steps back one state, Entering to Hidden or Exiting to Shown, and snaps
        /// Progress to 0 or 1 to match.
        /// </summary>
        void CancelTransition()
        {
            // Cancel the cts
            _cts?.Cancel();
            // If there's no active transition, just notify someone that the progress changed
            if (!_activeShift || _inWarmup)
            {
                OnProgressComplete?.Invoke(State, false);
                _inWarmup = false;
                return;
            }
            // Revert the state
            ShiftState(false);
            // Notify progress reporting
            Progress?.Report(State == ShowHideState.Hidden ? 0 : 1);
            // Notify the progress completed
            OnProgressComplete?.Invoke(State, false);
            // Unset the transition state
            _activeShift = false;
        }

        /// <summary>
        /// Shifts the bit left for forward and right for back. Values falling off either end wrap,
        /// 0b10000 to Hidden and 0 to Exiting, which closes the cycle.
        /// </summary>
        void ShiftState(bool direction)
        {
            var t = (byte)State;
            if (direction)
                t = (byte)(t << 1);
            else
                t = (byte)(t >> 1);
            switch(t)
            {
                case 0b00000: 
                    t = 0b1000;
                    break;
                case 0b10000: 
                    t = 0b0001;
                    break;
                default: 
                    ;
                    break;
            }
            State = (ShowHideState)t;
        }

        #endregion
        
        #region Disposable
        
        /// <summary>
        /// Stops any pending transition and drops the completion callback; Progress stays set.
        /// </summary>
        public void Dispose()
        {
            _cts.Cancel();
            OnProgressComplete = null;
        }

        #endregion

        #region Logging

        private static ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<ILogger> _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<ShowHideStateMachine>());
        
        #region AutoClear ILogger Support
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Refresh the lazy logger to make sure it's not unset
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<ShowHideStateMachine>());
        }
        #endregion

        #endregion   
    }
}
