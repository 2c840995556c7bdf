/*
 * Counts down a hide timeout for a hover menu and reports it through events for subclasses.
 * HideMenuTaskAsync lowers MenuTimeout by the frame time once per frame and raises OnHideMenu when
 * it drops below zero. DisplayMenuTaskAsync restarts the timer and cancels that countdown through
 * the shared progressToken, and timingOut marks a countdown in progress.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.App.Components.Generic.Telemetry
{
    using _Absorber.Core.Events.Absorber;
    public abstract class GenericTelemetryMenu : MonoBehaviour
    {
        protected bool timingOut;
        protected CancellationTokenSource progressToken;
        
        double _menuTimeout;

        protected delegate void DisplayMenu();

        protected delegate void MenuDisplayed(double timeUntilTimeout);

        protected event DisplayMenu OnDisplayMenu;
        protected event DisplayMenu OnHideMenu;
        protected event MenuDisplayed TimeoutDurationChanged;

        protected double TIMEOUT_DURATION => 5.0d;

        protected double MenuTimeout
        {
            get => _menuTimeout;
            private set
            {
                _menuTimeout = value;
                // Raised on every write, including each per-frame decrement, with the seconds
                // left.
                TimeoutDurationChanged?.Invoke(_menuTimeout);
            }
        }

        protected void DisplayMenuTaskAsync()
        {
            MenuTimeout = TIMEOUT_DURATION;

            progressToken?.Cancel();

            // During a countdown the menu has not been hidden yet, so cancelling is enough and
            // OnDisplayMenu is not raised again.
            if (!timingOut)
                OnDisplayMenu?.Invoke();
        }

        protected async UniTaskVoid HideMenuTaskAsync()
        {
            // A call during a running countdown only restarts it from 5 seconds.
            MenuTimeout = TIMEOUT_DURATION;

            if (!timingOut)
            {
                progressToken = new CancellationTokenSource();

                timingOut = true;

                while (!progressToken.IsCancellationRequested && MenuTimeout >= 0)
                {
                    MenuTimeout -= Time.deltaTime;
                    await UniTask.NextFrame();
                }

                timingOut = false;

                if (progressToken.IsCancellationRequested) return;

                progressToken?.Cancel();
                OnHideMenu?.Invoke();
            }
        }
        public abstract void HoverStart(AbsorberEventData eventData);
        public abstract void HoverEnded(AbsorberEventData eventData);

        public Transform RenderTransform { get; set; }
        public Transform PipTransform { get; set; }
    }
}
