using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Telemetry
{
    public abstract class TelemetryMenu : MonoBehaviour
    {
        /// <summary>
        /// Seconds between hover end or manipulation end and hiding.
        /// </summary>
        [SerializeField] protected float hideDelay = 3f;
        protected Coroutine activeHover;
        private void Start()
        {
            // Hides elements at start regardless of their state in the scene.
            SetMenuState(false);
        }

        protected abstract void SetMenuState(bool state);

        public virtual void ShowMenu()
        {
            if(activeHover != null)
                StopCoroutine(activeHover);
            SetMenuState(true);
        }

        public virtual void HoverStart()
        {
            ShowMenu();
        }

        public virtual void HoverEnded()
        {
            HideMenu(destroyCancellationToken).Forget();
        }

        /// <summary>
        /// Each call runs its own delay; ShowMenu does not cancel pending hides, so a show within
        /// hideDelay of a hover end is still hidden.
        /// </summary>
        protected async UniTaskVoid HideMenu(CancellationToken cancelToken)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(hideDelay), cancellationToken: cancelToken);
            SetMenuState(false);
        }
    }
}
