/*
 * Shows and hides a set of menu elements chosen by subclasses. Showing is immediate, while a hover
 * end schedules a hide after hideDelay seconds, which a later show or hover end cancels. The menu
 * starts hidden, and one token source at a time tracks the pending hide.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Telemetry
{
    public abstract class TelemetryMenu : MonoBehaviour
    {
        [SerializeField] protected float hideDelay = 3f;
        protected Coroutine activeHover;
        private CancellationTokenSource hideCts;
        private void Start()
        {
            SetMenuState(false);
        }

        protected abstract void SetMenuState(bool state);

        public virtual void ShowMenu()
        {
            if(activeHover != null)
                StopCoroutine(activeHover);
            CancelPendingHide();
            SetMenuState(true);
        }

        protected void CancelPendingHide()
        {
            // Cancel comes before Dispose so the running delay stops; clearing the field makes a
            // second call do nothing.
            hideCts?.Cancel();
            hideCts?.Dispose();
            hideCts = null;
        }

        public virtual void HoverStart()
        {
            ShowMenu();
        }

        public virtual void HoverEnded()
        {
            CancelPendingHide();
            // Linking to destroyCancellationToken means destroying the object also ends the
            // pending delay.
            hideCts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
            HideMenu(hideCts.Token).Forget();
        }

        /// <summary>
        /// Each call runs its own delay; ShowMenu or a later hover end cancels the pending hide,
        /// so a show within hideDelay of a hover end stays visible.
        /// </summary>
        protected async UniTaskVoid HideMenu(CancellationToken cancelToken)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(hideDelay), cancellationToken: cancelToken);
            SetMenuState(false);
        }
    }
}
