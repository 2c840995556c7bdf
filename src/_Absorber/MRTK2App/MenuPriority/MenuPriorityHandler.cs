/*
 * Turns the GUIActivationStateReceiver's activation and deactivation into Opened and Closed events
 * that carry this handler. It announces itself through AbsorberUIEventTrigger as MenuRegister in
 * Awake and MenuDeregister in OnDestroy, sending the AlwaysOnTopPriorityMenu on the same object
 * instead when there is one. A listener places the menu with SetPriorityPosition, which writes the
 * solver's additional offset and snaps the radial view to it. MoveMenuByAmount instead lerps the
 * solver's transform by a world-space delta, one frame at a time. Odin self-validation checks the
 * radial view's lerp times.
 */
using System;
using System.Threading;
using _Absorber.MRTK2App.MenuPriority.Impl;
using _Absorber.App.Utility.Events;
using _Absorber.Core.Events.AbsorberUI;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using Sirenix.OdinInspector;
using UnityEngine;
using Object = UnityEngine.Object;

namespace _Absorber.MRTK2App.MenuPriority
{
    [RequireComponent(typeof(SolverHandler))]
    [RequireComponent(typeof(RadialView))]
    [RequireComponent(typeof(GUIActivationStateReceiver))]
    [RequireComponent(typeof(AbsorberUIEventTrigger))]
    [DisallowMultipleComponent]
    public class MenuPriorityHandler : MonoBehaviour, ISelfValidator
    {
        protected SolverHandler SolverHandler;
        protected RadialView RadialView;
        protected GUIActivationStateReceiver StateReceiver;
        protected AbsorberUIEventTrigger EventTrigger;

        /// <summary>
        /// Added to every priority slot, so Position minus this value gives back the slot last set.
        /// </summary>
        public Vector3 SolverOffset { get; } = new(0.0f, -0.065f, 0.0f);
        
        public Vector3 Position => SolverHandler.AdditionalOffset;

        /// <summary>
        /// The lerp factor is DeltaTime / 0.1: at a 0.02 s delta, each frame covers 20% of the
        /// remaining distance.
        /// </summary>
        private const float TimeDivider = 0.1f;

        private CancellationTokenSource _lerpCoroutine = new CancellationTokenSource();

        public event Action<MenuPriorityHandler> Opened;
        public event Action<MenuPriorityHandler> Closed;

        private AlwaysOnTopPriorityMenu _menuOnTop;

        protected virtual void Awake()
        {
            TryGetComponent(out SolverHandler);
            TryGetComponent(out StateReceiver);
            TryGetComponent(out RadialView);

            // These listeners stay for the object's lifetime, so each deactivation and
            // reactivation raises Closed and Opened again.
            StateReceiver.OnSetActive.AddListener(OnOpened);
            StateReceiver.OnSetInactive.AddListener(OnClosed);

            _menuOnTop = null;
            if(TryGetComponent(out AlwaysOnTopPriorityMenu menu))
            {
                _menuOnTop = menu;
            }
            
            if(TryGetComponent(out EventTrigger))
            {
                EventTrigger.InvokeEvent(EventUIType.MenuRegister,
                    _menuOnTop == null ? this : _menuOnTop);
            }
            
        }

        protected virtual void OnDestroy()
        {
            if(EventTrigger != null)
            {
                EventTrigger.InvokeEvent(EventUIType.MenuDeregister,
                    _menuOnTop == null ? this : _menuOnTop);
            }
            
            StateReceiver.OnSetActive.RemoveListener(OnOpened);
            StateReceiver.OnSetInactive.RemoveListener(OnClosed);
        }
        
        protected virtual void OnClosed()
        {
            Closed?.Invoke(this);
        }

        protected virtual void OnOpened()
        {
            Opened?.Invoke(this);
        }
        
        public virtual void SetPriorityPosition(Vector3 priority)
        {
            SolverHandler.AdditionalOffset =  priority + SolverOffset;
            RadialView.UpdateWorkingPositionToGoal();
        }

        public virtual void MoveMenuByAmount(float moveXBy = 0f, float moveYBy = 0f, float moveZBy = 0f)
        {
            // Cancelling first stops an earlier lerp from competing with the new one.
            _lerpCoroutine.Cancel();
            _lerpCoroutine = new CancellationTokenSource();
            // The goal is built from the current position, so a call made during a lerp adds to
            // where the menu is now, not to the earlier goal.
            var goalPosition = SolverHandler.transform.position;
            goalPosition.x += moveXBy;
            goalPosition.y += moveYBy;
            goalPosition.z += moveZBy;
            LerpToPosition(SolverHandler.transform, goalPosition, _lerpCoroutine.Token).Forget();
        }

        private async UniTaskVoid LerpToPosition(Transform initialTransform, Vector3 goalPosition, CancellationToken cancelToken)
        {
            // Vector3 inequality uses Unity's approximate comparison, so the loop ends once the
            // transform is within a tiny distance of the goal.
            while (initialTransform.position != goalPosition && !cancelToken.IsCancellationRequested)
            {
                initialTransform.position = Vector3.Lerp(initialTransform.position, goalPosition, (SolverHandler.DeltaTime / TimeDivider));
                await UniTask.NextFrame(cancelToken);
            }
        }

        public void Validate(SelfValidationResult result)
        {
            // Without a RadialView there is nothing to check, so validation stops after the error.
            if(!TryGetComponent<RadialView>(out var view))
            {
                result.AddError("No Radial View!");
                return;
            }
            
            // These are exact float comparisons against 0.2 and 0.15; each warning offers a fix
            // that sets the expected value.
            if(view.MoveLerpTime != 0.2f)
            {
                result.AddWarning("Radial View MoveLerpTime is wrong!").WithFix(() => view.MoveLerpTime = 0.2f);
            }
            
            if(view.RotateLerpTime != 0.15f)
            {
                result.AddWarning("Radial View RotateLerpTime is wrong!").WithFix(() => view.RotateLerpTime = 0.15f);
            }
            
        }
    }
}
