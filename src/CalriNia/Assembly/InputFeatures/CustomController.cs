/*
 * Keeps one cached Controller per hand (left and right) in step with the mixed reality input
 * system's controller sources, and raises events when controllers appear or disappear. On enable
 * it registers itself once as a source-state handler and scans sources that are already detected,
 * so controllers present before enabling are also picked up. Later, controller-type source events
 * go through RegisterController or UnregisterController, which find the cached Controller by
 * handedness, update its visualizer and visibility, then fire events. Hand switches and menu
 * requests from the mediator found in Awake are forwarded as this class's own events.
 */
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using CalriNia.ARES.Input;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using UnityEngine.Events;
using UnityEngine;
using System;

namespace CalriNia.Assembly.InputFeatures
{
    public class ControllerManager : Singleton<ControllerManager>, IMixedRealitySourceStateHandler
    {
        [SerializeField]
        private Controller _rightController;

        [SerializeField]
        private Controller _leftController;

        private bool _eventsRegistered;

        private HandControllerInputMediator _handControllerInputMediator;

        /// <summary>
        /// True when at least one hand's controller is visible; the null-conditional checks also
        /// cover the time before Awake has created the two Controller instances.
        /// </summary>
        public bool IsAnyControllerActive => _rightController?.IsVisible == true || _leftController?.IsVisible == true;

        /// <summary>
        /// Exclusive or over the two hands: true for exactly one visible controller, false for none
        /// or both.
        /// </summary>
        public bool HasASingleActiveController => _rightController?.IsVisible == true && _leftController?.IsVisible != true ||
                                                  _leftController?.IsVisible == true && _rightController?.IsVisible != true;

        public event Action<Controller> ControllerDetected;
        public event Action<Controller> ControllerLost;
        public event Action SwitchedToControllers;
        public event Action<Handedness> SwitchedControllerToHand;
        public event Action AllControllerLost;
        public event Action<Handedness> MenuRequestedByController;

        /// <summary>
        /// Replaces any serialized controllers with fresh ones; if no mediator is in the scene it
        /// logs and returns before subscribing, so hand-switch and menu events are never forwarded.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _rightController = new Controller(Handedness.Right);
            _leftController = new Controller(Handedness.Left);

            _handControllerInputMediator = Object.FindObjectOfType<HandControllerInputMediator>();
            if (_handControllerInputMediator == null)
            {
                Debug.LogError("Could not get the _handControllerInputMediator..", gameObject);
                return;
            }

            _handControllerInputMediator.ControllerHandSwitched += (deviceModel, controller) =>
                SwitchedControllerToHand?.Invoke(controller.ControllerHandedness);
            _handControllerInputMediator.MenuToggleRequestedByController += OnMenuRequestedByController;
        }

        private void OnEnable()
        {
            QueryExistingControllers();
        }

        /// <summary>
        /// Clears the flag together with unregistering, so the next OnEnable registers the handler
        /// again instead of skipping it.
        /// </summary>
        private void OnDisable()
        {
            _eventsRegistered = false;
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealitySourceStateHandler>(this);
        }

        /// <summary>
        /// Only Left maps to the left controller; Right, Both and any other value all return the
        /// right controller.
        /// </summary>
        public Controller GetControllerByHandedness(Handedness handedness)
            => handedness == Handedness.Left ? _leftController : _rightController;

        /// <summary>
        /// Static shortcut through Instance; Both needs the two controllers visible at once, and
        /// any other value yields false.
        /// </summary>
        public static bool HasControllerWithHandedness(Handedness handedness)
        {
            return handedness switch
            {
                Handedness.Left => Instance._leftController?.IsVisible == true,
                Handedness.Right => Instance._rightController?.IsVisible == true,
                Handedness.Both => Instance._leftController?.IsVisible == true && Instance._rightController?.IsVisible == true,
                _ => false
            };
        }

        /// <summary>
        /// Matches only a controller that is visible and has a visualizer, and checks the left hand
        /// before the right.
        /// </summary>
        private bool TryGetControllerBySourceID(uint sourceID, out Controller controller)
        {
            controller = null;
            if (_leftController.IsVisible && _leftController.ControllerVisualizer != null && _leftController.ControllerVisualizer.Controller.InputSource.SourceId == sourceID)
            {
                controller = _leftController;
                return true;
            }

            if (_rightController.IsVisible && _rightController.ControllerVisualizer != null && _rightController.ControllerVisualizer.Controller.InputSource.SourceId == sourceID)
            {
                controller = _rightController;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Registers each pointer's controller of every already detected controller source; a
        /// source with two pointers runs RegisterController twice, and the second run fires
        /// ControllerDetected again because a controller is already active.
        /// </summary>
        private void QueryExistingControllers()
        {
            RegisterEventsIfNeeded();

            if (CoreServices.InputSystem.DetectedInputSources.Count == 0) return;
            foreach (var inputSource in CoreServices.InputSystem.DetectedInputSources)
            {
                if (inputSource.SourceType != InputSourceType.Controller) continue;

                foreach (var pointer in inputSource.Pointers)
                {
                    RegisterController(pointer.Controller);
                }
            }
        }

        private void RegisterEventsIfNeeded()
        {
            if (_eventsRegistered) return;

            CoreServices.InputSystem.RegisterHandler<IMixedRealitySourceStateHandler>(this);

            _eventsRegistered = true;
        }

        /// <summary>
        /// The active state is read before the update so OnControllerDetected can tell whether this
        /// is the first controller. For example, with both hands hidden, a right controller
        /// arriving gives false here, so SwitchedToControllers fires before ControllerDetected. A
        /// controller without a visualizer is still reported as detected, with IsVisible false.
        /// </summary>
        private void RegisterController(IMixedRealityController controllerReference)
        {
            if (controllerReference == null) return;

            //Check the state before updating it..
            var anyControllerWasActive = IsAnyControllerActive;

            //Try to find the cached controller with the same handedness, so the source ID is not the only reference anymore..
            var cachedController = GetControllerByHandedness(controllerReference.ControllerHandedness);

            //Use the new controller reference.
            cachedController.ControllerVisualizer = controllerReference.Visualizer;
            //Update the state afterwards
            cachedController.IsVisible = cachedController.ControllerVisualizer != null;

            OnControllerDetected(cachedController, anyControllerWasActive);
        }

        /// <summary>
        /// The cached state is cleared before OnControllerLost runs so its IsAnyControllerActive
        /// check already sees the loss; if only the left was visible, losing it raises
        /// AllControllerLost.
        /// </summary>
        private void UnregisterController(IMixedRealityController controllerReference)
        {
            if (controllerReference == null) return;

            //Try to find the cached controller with the same handedness, so the source ID is not the only reference anymore..
            var cachedController = GetControllerByHandedness(controllerReference.ControllerHandedness);

            //Remove the controller reference and update the state..
            cachedController.ControllerVisualizer = null;
            cachedController.IsVisible = false;

            OnControllerLost(cachedController);
        }

        /// <summary>
        /// Fires in a fixed order: SwitchedToControllers (only after none were active), then the
        /// manager-wide ControllerDetected, then the controller's own Detected.
        /// </summary>
        private void OnControllerDetected(Controller controller, bool wasAnyControllerActive)
        {
            if (!wasAnyControllerActive)
            {
                SwitchedToControllers?.Invoke();
            }

            //Fire the events..
            ControllerDetected?.Invoke(controller);
            controller?.OnDetected();
        }

        /// <summary>
        /// AllControllerLost comes last, after both lost events, and only when neither hand is
        /// still visible.
        /// </summary>
        private void OnControllerLost(Controller controller)
        {
            //Fire the events..
            ControllerLost?.Invoke(controller);
            controller?.OnLost();

            if (!IsAnyControllerActive)
            {
                AllControllerLost?.Invoke();
            }
        }

        private void OnMenuRequestedByController(Handedness handedness)
        {
            MenuRequestedByController?.Invoke(handedness);
            Debug.Log($"<i>Requested <b>'{handedness}'</b> Menu via Controller Button..</i>");
        }

        /// <summary>
        /// Hands and other non-controller sources are ignored, so only controller sources change
        /// the cached state.
        /// </summary>
        public void OnSourceDetected(SourceStateEventData eventData)
        {
            //Abort if it's not a controller at all.
            if (eventData.InputSource.SourceType != InputSourceType.Controller) return;

            RegisterController(eventData.Controller);
        }

        public void OnSourceLost(SourceStateEventData eventData)
        {
            //Abort if it's not a controller at all.
            if (eventData.InputSource.SourceType != InputSourceType.Controller) return;

            UnregisterController(eventData.Controller);
        }
    }
    
    [Serializable]
    public class Controller
    {
        public Controller(Handedness handedness) => Handedness = handedness;
        
        /// <summary>
        /// Set only by the manager; true means a visualizer was assigned when the controller was
        /// last registered.
        /// </summary>
        public bool IsVisible { get; internal set; }
        public readonly Handedness Handedness;
        public IMixedRealityControllerVisualizer ControllerVisualizer { get; internal set; }

        /// <summary>
        /// Returns the visualizer's proxy object only while the controller is visible, and null
        /// otherwise, including when the proxy itself is missing.
        /// </summary>
        public GameObject ControllerObject
        {
            get
            {
                return IsVisible && ControllerVisualizer.GameObjectProxy != null ? ControllerVisualizer.GameObjectProxy : null;
            }
        }
        
        public event Action Detected;
        public event Action Lost;

        public void OnDetected() => Detected?.Invoke();

        public void OnLost() => Lost?.Invoke();
    }
    
    /// <summary>
    /// Serializable UnityEvent carrying a CustomHand, so handlers can be assigned in the Inspector.
    /// </summary>
    [Serializable]
    public class CustomHandEvent : UnityEvent<CustomHand> { }
}
