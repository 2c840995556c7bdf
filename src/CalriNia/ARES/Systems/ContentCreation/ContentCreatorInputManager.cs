/*
 * Turns the end of one configured input action into a content-point event, and reports when the
 * detected input source type changes. Initialize gets ICalriNiaInputActionHandler instances from
 * the provider, registers this object for source-state events with the MRTK input system, and
 * subscribes to each handler's action-ended event. OnDestroy undoes both. An action end is
 * forwarded only while IsActive is true, only for the configured action, and at most once per 0.1
 * s. Each detected source also switches the teleport pointers' audio and layer according to the
 * device type.
 */
using CalriNia.ARES.Runtime.Systems;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Definitions.InputService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Linq;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ContentCreation
{
    /// <summary>
    /// Manager for the trigger inputs requested by content creation components (measurement and annotation) to add new points.
    /// </summary>
    public class ContentCreatorInputManager : BaseCalnoDexMediator, IMixedRealitySourceStateHandler
    {
        /// <summary>
        /// Raised with this manager as sender and the args of the input action that ended.
        /// </summary>
        public event EventHandler<InputActionEventArgs> NewContentPointAdded;
        public event Action InputSourceTypeChanged;

        [SerializeField] private MixedRealityInputAction _requestMeasurementAction;

        /// <summary>
        /// Seconds compared against Time.time: after an invocation at 2.00 s, an end at 2.05 s is
        /// dropped and one at 2.11 s is forwarded.
        /// </summary>
        private const float ACTION_INVOCATION_TIMEOUT = .1f;
        private float _lastContentInvocation = 0;

        /// <summary>
        /// Stays false until a caller sets it, and while false every action end is ignored.
        /// </summary>
        public bool IsActive { get; set; } = false;

        private ICalriNiaInputActionHandler[] _inputHandlers;
        /// <summary>
        /// Starts as Hand, so a first detected hand source raises no change event, while any other
        /// type does.
        /// </summary>
        private InputSourceType _inputSourceType = InputSourceType.Hand;

        /// <summary>
        /// AlwaysOff turns the far ray of the given hand off, and Default in the next method
        /// restores its standard behaviour.
        /// </summary>
        public void TurnOffFarInteractions(Handedness handedness = Handedness.Left)
        {
            PointerUtils.SetPointerBehavior<ShellHandRayPointer>(PointerBehavior.AlwaysOff, handedness);
        }

        public void TurnOnFarInteractions(Handedness handToGetFarInteractionsBack)
        {
            PointerUtils.SetPointerBehavior<ShellHandRayPointer>(PointerBehavior.Default, handToGetFarInteractionsBack);
        }

        public override void Initialize()
        {
            base.Initialize();
            // On failure the method returns before either registration, so the manager never
            // raises NewContentPointAdded.
            if (!InitializeInputHandlers())
            {
                Debug.LogWarning($"Couldn't find any Input Handlers of type {nameof(ICalriNiaInputActionHandler)}");
                return;
            }

            // The null-conditional call skips registration when no input system exists.
            CoreServices.InputSystem?.RegisterHandler<IMixedRealitySourceStateHandler>(this);

            RegisterToInputHandlerEvents();
        }

        private bool InitializeInputHandlers()
        {
            var inputHandlers = _InputHandlerProvider.GetInputHandlers<ICalriNiaInputActionHandler>();
            // Both a null result and an empty list count as failure.
            if (inputHandlers == null || inputHandlers.Count == 0)
            {
                Debug.LogError("Could not get any input handlers!", this);
                return false;
            }

            // Copies the handlers into an array, so later changes to the provider's list do not
            // affect which handlers are subscribed.
            _inputHandlers = inputHandlers.ToArray();
            return true;
        }

        private void RegisterToInputHandlerEvents()
        {
            foreach (var inputHandler in _inputHandlers)
            {
                inputHandler.OnActionEndedEvent += InputHandler_ActionEnded;
            }
        }

        private void UnregisterFromInputHandlerEvents()
        {
            // Returns early when CalnoDex reports it is not initialized, or when Initialize never
            // stored any handlers.
            if (!CalnoDex.IsInitialized || _inputHandlers == null)
            {
                return;
            }

            foreach (var inputHandler in _inputHandlers)
            {
                inputHandler.OnActionEndedEvent -= InputHandler_ActionEnded;
            }
        }

        private void InputHandler_ActionEnded(object sender, InputActionEventArgs args)
        {
            // All three conditions must hold, and the timestamp is updated only for forwarded
            // events, so dropped events do not extend the timeout.
            if (IsActive && args.MixedRealityInputAction == _requestMeasurementAction && HasActionTimeoutFinished())
            {
                OnContentPointAdded(args);
                _lastContentInvocation = Time.time;
            }
        }

        /// <summary>
        /// The comparison is strict, so an end exactly 0.1 s after the last invocation is still
        /// dropped.
        /// </summary>
        private bool HasActionTimeoutFinished() => Time.time - _lastContentInvocation > ACTION_INVOCATION_TIMEOUT;


        private void OnDestroy()
        {
            UnregisterFromInputHandlerEvents();
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealitySourceStateHandler>(this);
        }

        private void OnContentPointAdded(InputActionEventArgs args)
        {
            NewContentPointAdded?.Invoke(this, args);
        }

        public void OnSourceDetected(SourceStateEventData eventData)
        {
            EnableDisableTeleport(eventData);

            // The change event fires only when the type differs from the stored one.
            var source = eventData.InputSource.SourceType;
            if (source != this._inputSourceType)
            {
                this._inputSourceType = source;
                OnInputSourceTypeChanged();
            }
            else
            {
                this._inputSourceType = source;
            }
        }

        public void OnSourceLost(SourceStateEventData eventData)
        {
        }

        private void OnInputSourceTypeChanged()
        {
            InputSourceTypeChanged?.Invoke();
        }

        private void EnableDisableTeleport(SourceStateEventData eventData)
        {
            // isQuest is true only when the current device type equals the value checked here.
            var isQuest = CalnoDex.AppWorldService.CurrentDeviceType == Isar.Native.IsarDeviceType.Quest
                ? true
                : false;

            // Pointers are matched by exact instance name, including the "(Clone)" suffix that
            // Unity appends to instantiated copies.
            var leftPointerName = "Left_AR3SParabolicTeleportPointer(Clone)";
            var rightPointerName = "Right_AR3SParabolicTeleportPointer(Clone)";

            var filteredPointerList = eventData.InputSource.Pointers.Where(pointer =>
                pointer.PointerName == leftPointerName || pointer.PointerName == rightPointerName).ToList();


            if (isQuest)
            {
                foreach (var pointer in filteredPointerList)
                {
                    pointer.TryGetMonoBehaviour(out MonoBehaviour pointerMono);
                    pointerMono.GetComponent<AudioSource>().enabled = false;
                    // On the checked device type the teleport pointers are silenced and moved to
                    // the "NotVisible" layer.
                    pointerMono.gameObject.layer = LayerMask.NameToLayer("NotVisible");
                }
            }
            else
            {
                foreach (var pointer in filteredPointerList)
                {
                    pointer.TryGetMonoBehaviour(out MonoBehaviour pointerMono);
                    pointerMono.GetComponent<AudioSource>().enabled = true;
                    // On other device types the audio is re-enabled and the layer set back to
                    // "Default", so each detected source reapplies the correct state.
                    pointerMono.gameObject.layer = LayerMask.NameToLayer("Default");
                }
            }
        }
    }
}
