/*
 * Tracks which hand holds a motion controller and whether each controller is tracked. It also
 * turns MRTK input actions into ControllerInputButton values and passes them on through C#
 * delegates and events. Initialize registers this object with the MRTK input and teleport systems
 * and reads the device model from the platform provider; OnDestroy undoes both. Source detected
 * and lost events update the left and right flags, which drive the first-found, hand-switched and
 * all-lost events. Pose events store the tracking state and visualizer objects, and button events
 * update the trigger flags and raise menu toggle requests.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Teleport;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CalriNia.ARES.Input
{
    /// <summary>
    /// MRTK delivers global input, pose, pointer and touch events here only after Initialize
    /// registers this object, and only until OnDestroy unregisters it.
    /// </summary>
    public class HandControllerInputMediator : BaseCalnoDexMediator,
                                               IMixedRealitySourcePoseHandler,
                                               IMixedRealitySourceStateHandler,
                                               IMixedRealityInputHandler,
                                               IMixedRealityInputHandler<Vector2>,
                                               IMixedRealityTeleportHandler,
                                               IMixedRealityPointerHandler,
                                               IMixedRealityTouchHandler
    {
        #region Fields & Properties

        [field: SerializeField]
        public bool IsTeleportEnabled { get; set; }

        /// <summary>
        /// Serialized so it shows in the inspector, but Initialize overwrites it from the platform
        /// provider. The XrPlatformChanged handler keeps it current afterwards. Only MetaQuest3
        /// turns on the one-hand switching in OnSourceDetected, and every controller event passes
        /// this value on.
        /// </summary>
        [field: SerializeField]
        public DeviceModel CurrentDeviceModel { get; private set; }

        /// <summary>
        /// Derived from the two flags, never stored. OnSourceDetected reads it before and after
        /// changing the flags to tell a first controller from a hand switch.
        /// </summary>
        public bool DoesAnyControllerExist { get { return DoesLeftControllerExist || DoesRightControllerExist; } }

        /// <summary>
        /// Set and cleared only by OnSourceDetected and OnSourceLost. On Meta Quest 3 the switching
        /// logic keeps at most one of this flag and its right counterpart true.
        /// </summary>
        [field: SerializeField]
        public bool DoesLeftControllerExist { get; private set; }

        [field: SerializeField]
        public bool DoesRightControllerExist { get; private set; }

        [field: SerializeField]
        public GameObject LeftControllerObject { get; private set; }

        [field: SerializeField]
        public GameObject RightControllerObject { get; private set; }

        /// <summary>
        /// Updated only from TrackingState pose events: true while the source reports Tracked,
        /// false for any other state.
        /// </summary>
        [field: SerializeField]
        public bool IsLeftControllerTracked { get; private set; }

        [field: SerializeField]
        public bool IsRightControllerTracked { get; private set; }

        /// <summary>
        /// Set on trigger down and cleared on trigger up. A trigger event whose handedness is not
        /// Right counts as the left trigger.
        /// </summary>
        public bool IsLeftTriggerPressed { get; private set; }

        public bool IsRightTriggerPressed { get; private set; }

        /// <summary>
        /// Controls every Debug call in this class, including the error logged for each input
        /// action whose description has no mapping.
        /// </summary>
        [field: SerializeField]
        public bool EnableLogs { get; private set; }

        /// <summary>
        /// These are public delegate fields, not events. Assigning one with = replaces every
        /// earlier subscriber, and outside code can invoke them directly.
        /// </summary>
        public Action<ControllerInputButton> ControllerInputButtonUp;
        public Action<ControllerInputButton, InputEventData> ControllerInputButtonDown;
        public Action<SourcePoseEventData<MixedRealityPose>> ControllerPoseChanged;
        public Action<InputEventData<Vector2>> ControllerJoystickChanged;

        /// <summary>
        /// Set in Initialize. OnDestroy checks it for null before unsubscribing, so it is safe if
        /// Initialize never ran.
        /// </summary>
        private ICalriNiaPlatformProvider _platformProvider;

        public event Action<BaseInputEventData> PointerClicked;
        public event Action<BaseInputEventData> TouchStarted;

        public event Action<DeviceModel, IMixedRealityController> FirstActiveControllerFound;
        public event Action<DeviceModel, IMixedRealityController> ControllerHandSwitched;
        public event Action<DeviceModel> AllControllersLost;
        public event Action<Handedness> MenuToggleRequestedByController;

        #endregion

        #region Unity & CalnoDexMediator

        /// <summary>
        /// Must run before any handler is relied on, because MRTK sends no events here until the
        /// registrations below are made.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            CoreServices.InputSystem.RegisterHandler<IMixedRealitySourcePoseHandler>(this);
            CoreServices.InputSystem.RegisterHandler<IMixedRealityInputHandler>(this);
            CoreServices.InputSystem.RegisterHandler<IMixedRealityInputHandler<Vector2>>(this);
			CoreServices.TeleportSystem.RegisterHandler<IMixedRealityTeleportHandler>(this);
            CoreServices.InputSystem.RegisterHandler<IMixedRealityPointerHandler>(this);
            CoreServices.InputSystem.RegisterHandler<IMixedRealityTouchHandler>(this);

            // Subscribes first and then reads RemoteDevice, so a platform change after this point
            // still updates CurrentDeviceModel.
            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
            CurrentDeviceModel = _platformProvider.MixedRealityPlatform.RemoteDevice;
        }

        private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
        {
            CurrentDeviceModel = xrPlatform.RemoteDevice;
        }

        /// <summary>
        /// Raised after OnSourceDetected has already changed the flags, so subscribers see the new
        /// hand state.
        /// </summary>
        private void OnControllerHandSwitched(IMixedRealityController newController)
        {
            ControllerHandSwitched?.Invoke(CurrentDeviceModel, newController);

            if (EnableLogs)
            {
                Debug.Log($"The active Hand holding a Controller was switched" +
                          $" to the '{newController.ControllerHandedness}' Hand..", gameObject);
            }
        }

        /// <summary>
        /// Fires only when the flags go from no controller to at least one.
        /// </summary>
        private void OnFirstActiveControllerFound(IMixedRealityController newController)
        {
            FirstActiveControllerFound?.Invoke(CurrentDeviceModel, newController);

            if (EnableLogs)
            {
                Debug.Log($"A Controller of Type <b>'{newController.GetType().Name}'</b>" +
                          $" was detected while using only Hands before..", gameObject);
            }
        }

        private void OnAllControllersLost()
        {
            // Returns early if a controller is still marked, so AllControllersLost fires only when
            // both flags are false. It is logged as an error.
            if (DoesAnyControllerExist) return;

            AllControllersLost?.Invoke(CurrentDeviceModel);

            if (EnableLogs)
            {
                Debug.LogError($"All active Controllers were lost..", gameObject);
            }
        }

        private void OnMenuToggleRequestedByController(Handedness handedness)
        {
            if (EnableLogs)
            {
                Debug.Log($"Requested Menu on the {handedness} Hand Controller..", gameObject);
            }

            MenuToggleRequestedByController?.Invoke(handedness);
        }

        /// <summary>
        /// Each unregister uses a null-conditional call, so it is skipped when that MRTK system is
        /// null.
        /// </summary>
        private void OnDestroy()
        {
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealitySourcePoseHandler>(this);
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealityInputHandler>(this);
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealityInputHandler<Vector2>>(this);
			CoreServices.TeleportSystem?.UnregisterHandler<IMixedRealityTeleportHandler>(this);
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealityPointerHandler>(this);
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealityTouchHandler>(this);

            if (_platformProvider != null)
            {
                _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only Left and Right have flags. Any other handedness, such as None or Both, returns
        /// false.
        /// </summary>
        public bool HasControllerWithHandedness(Handedness handedness)
        {
            return handedness switch
            {
                Handedness.Left => DoesLeftControllerExist,
                Handedness.Right => DoesRightControllerExist,
                _ => false,
            };
        }

        #endregion

        #region IMixedRealitySource-Interface

        /// <summary>
        /// Ignores sources that are not controllers, such as hands, so the flags describe only
        /// physical controllers.
        /// </summary>
        public void OnSourceDetected(SourceStateEventData eventData)
        {
            if (eventData.InputSource.SourceType != InputSourceType.Controller) return;

            if (EnableLogs)
            {
                Debug.Log($"Detected a Source of Type <b>'{eventData.Controller.GetType().Name}'</b> " +
                          $"<i>(ID '{eventData.SourceId}')</i> and Handedness <b>'{eventData.Controller.ControllerHandedness}'</b>..", gameObject);
            }

            // Captured before the flags change, so the code below can compare the state before and
            // after.
            var anyControllerExisted = DoesAnyControllerExist;

            // On Quest 3, a controller that appears on the other hand moves the single flag to
            // that hand. Example: left was marked and a right controller is detected, so right
            // becomes true and left becomes false. The second check then sees handedness Right and
            // does nothing.
            if (anyControllerExisted && CurrentDeviceModel == DeviceModel.MetaQuest3)
            {
                var handedness = eventData.Controller.ControllerHandedness;

                // Right Hand started to hold a Controller, Left Hand was active before..
                if (DoesLeftControllerExist && handedness == Handedness.Right)
                {
                    DoesRightControllerExist = true;
                    DoesLeftControllerExist = false;
                }

                // Left Hand started to hold a Controller, Right Hand was active before..
                if (DoesRightControllerExist && handedness == Handedness.Left)
                {
                    DoesLeftControllerExist = true;
                    DoesRightControllerExist = false;
                }

                // Raised whenever this branch runs, even when the detected hand is the one already
                // marked.
                OnControllerHandSwitched(eventData.Controller);
            }
            else
            {
                // Outside the Quest 3 case the flags are overwritten from this one controller.
                // Detecting a right controller while the left flag was set leaves only the right
                // flag set, and a controller with handedness None clears both.
                DoesLeftControllerExist = eventData.Controller.ControllerHandedness == Handedness.Left;
                DoesRightControllerExist = eventData.Controller.ControllerHandedness == Handedness.Right;
             
                // True only for the change from no controller to some controller. Later detections
                // in this branch raise no event.
                if (!anyControllerExisted && DoesAnyControllerExist)
                {
                    OnFirstActiveControllerFound(eventData.Controller);
                }
            }
        }

        /// <summary>
        /// Clears only the flag for the lost controller's hand. The all-lost event follows only
        /// once neither flag is set.
        /// </summary>
        public void OnSourceLost(SourceStateEventData eventData)
        {
            if (eventData.InputSource.SourceType != InputSourceType.Controller) return;

            if (EnableLogs)
            {
                Debug.Log($"Lost a Source of Type <b>'{eventData.Controller.GetType().Name}'</b> " +
                          $"<i>(ID '{eventData.SourceId}')</i> and Handedness <b>'{eventData.Controller.ControllerHandedness}</b>..", gameObject);
            }

            if (eventData.Controller.ControllerHandedness == Handedness.Left)
            {
                DoesLeftControllerExist = false;
            }

            if (eventData.Controller.ControllerHandedness == Handedness.Right)
            {
                DoesRightControllerExist = false;
            }

            // We lost all Controllers, Hands are currently being used..
            if (!DoesAnyControllerExist)
            {
                OnAllControllersLost();
            }
        }

        /// <summary>
        /// Only the TrackingState overload changes tracking flags; the Vector2, Vector3 and
        /// Quaternion overloads below are empty.
        /// </summary>
        public void OnSourcePoseChanged(SourcePoseEventData<TrackingState> eventData)
        {
            if (eventData.InputSource.SourceType != InputSourceType.Controller) return;

            var handedness = eventData.Controller.ControllerHandedness;
            var trackingState = eventData.SourceData;

            if (handedness == Handedness.Left)
            {
                IsLeftControllerTracked = trackingState == TrackingState.Tracked;
            }

            if (handedness == Handedness.Right)
            {
                IsRightControllerTracked = trackingState == TrackingState.Tracked;
            }
        }

        public void OnSourcePoseChanged(SourcePoseEventData<Vector2> eventData) { }

        public void OnSourcePoseChanged(SourcePoseEventData<Vector3> eventData) { }

        public void OnSourcePoseChanged(SourcePoseEventData<Quaternion> eventData) { }

        /// <summary>
        /// Checks the source type through eventData.Controller rather than eventData.InputSource,
        /// unlike the other handlers.
        /// </summary>
        public void OnSourcePoseChanged(SourcePoseEventData<MixedRealityPose> eventData)
        {
            if (eventData.Controller.InputSource.SourceType != InputSourceType.Controller) return;

            var handedness = eventData.Controller.ControllerHandedness;

            if (handedness == Handedness.Left)
            {
                // Stores the visualizer proxy each time the pose changes, so these properties
                // point to the latest visual object for each hand.
                LeftControllerObject = eventData.Controller.Visualizer.GameObjectProxy;
            }
            else if (handedness == Handedness.Right)
            {
                RightControllerObject = eventData.Controller.Visualizer.GameObjectProxy;
            }

            // Invoked for every controller pose, including controllers whose handedness is neither
            // Left nor Right, which update neither object.
            ControllerPoseChanged?.Invoke(eventData);
        }

        #endregion

        #region IMixedRealityBaseInput-Interface

        /// <summary>
        /// Does not filter by source type. Any input-up whose action description maps to a button
        /// is passed on, and unmapped actions return early.
        /// </summary>
        public void OnInputUp(InputEventData eventData)
        {
            if (!TryGetControllerInputButton(eventData, out var inputButton)) return;

            if (EnableLogs)
            {
                Debug.Log($"Received Input <b>'{eventData.MixedRealityInputAction.Description}'</b>" +
                          $" with ID <b>'{eventData.MixedRealityInputAction.Id}'</b> on <b>\"{eventData.InputSource.SourceName}\"</b>..", gameObject);
            }

            ControllerInputButtonUp?.Invoke(inputButton);

            // The trigger release is keyed by handedness: Right clears the right flag, and any
            // other value clears the left flag.
            if (inputButton == ControllerInputButton.TriggerButton)
            {
                if (eventData.Handedness == Handedness.Right)
                    IsRightTriggerPressed = false;
                else
                    IsLeftTriggerPressed = false;
            }
        }

        /// <summary>
        /// Unlike OnInputUp, this returns early for non-controller sources before it maps the
        /// button.
        /// </summary>
        public void OnInputDown(InputEventData eventData)
        {
            if (eventData.InputSource.SourceType != InputSourceType.Controller) return;
            if (!TryGetControllerInputButton(eventData, out var inputButton)) return;

            ControllerInputButtonDown?.Invoke(inputButton, eventData);

            if (inputButton == ControllerInputButton.TriggerButton)
            {
                if (eventData.Handedness == Handedness.Right)
                    IsRightTriggerPressed = true;
                else
                    IsLeftTriggerPressed = true;
            }

            // Left menu requests come from PrimaryBumper or X. Right menu requests come from A or
            // SecondaryBumper. A button press on the other hand does not toggle the menu.
            if (eventData.Handedness == Handedness.Left)
            {
                if (inputButton == ControllerInputButton.PrimaryBumper || inputButton == ControllerInputButton.LeftButtonX)
                {
                    OnMenuToggleRequestedByController(Handedness.Left);
                }
            }

            if (eventData.Handedness == Handedness.Right)
            {
                if (inputButton == ControllerInputButton.RightButtonA || inputButton == ControllerInputButton.SecondaryBumper)
                {
                    OnMenuToggleRequestedByController(Handedness.Right);
                }
            }
        }

        /// <summary>
        /// Maps the action's Description text to a button. It returns false only for Undefined, so
        /// callers can skip actions that have no mapping.
        /// </summary>
        private bool TryGetControllerInputButton(InputEventData eventData, out ControllerInputButton controllerInputButton)
        {
            var mixedRealityController = eventData.MixedRealityInputAction;
            var controllerButtonIdText = mixedRealityController.Description;

            controllerInputButton = GetControllerInputButton(controllerButtonIdText);

            if (controllerInputButton == ControllerInputButton.Undefined)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Matches the exact, case-sensitive description text. For example, "Select" maps to
        /// TriggerButton, and "select" maps to Undefined.
        /// </summary>
        private ControllerInputButton GetControllerInputButton(string controllerButtonIdText)
        {
            ControllerInputButton result = controllerButtonIdText switch
            {
                "PrimaryBumper" => ControllerInputButton.PrimaryBumper,
                "SecondaryBumper" => ControllerInputButton.SecondaryBumper,
                "Controller_Left_Button_X" => ControllerInputButton.LeftButtonX,
                "Controller_Left_Button_Y" => ControllerInputButton.LeftButtonY,
                "Controller_Right_Button_A" => ControllerInputButton.RightButtonA,
                "Controller_Right_Button_B" => ControllerInputButton.RightButtonB,
                "Teleport Direction" => ControllerInputButton.Joystick,
                "Select" => ControllerInputButton.TriggerButton,
                "Grip Press" => ControllerInputButton.GripButton,
                _ => ControllerInputButton.Undefined,
            };

            // With logging on, every unmapped description is logged as an error, including
            // unmapped Vector2 actions that reach OnInputChanged.
            if (EnableLogs)
            {
                if (result == ControllerInputButton.Undefined)
                {
                    Debug.LogError($"ControllerButtonId \"{controllerButtonIdText}\" is not recognized, returning default..");
                }
            }

            return result;
        }

        #endregion

        #region IMixedRealityInputHandler<Vector2>

        /// <summary>
        /// Does not filter by source type. Only the action described as "Teleport Direction", which
        /// maps to Joystick, is forwarded with its Vector2 data.
        /// </summary>
        public void OnInputChanged(InputEventData<Vector2> eventData)
        {
            var mixedRealityController = eventData.MixedRealityInputAction;
            var controllerButtonIdText = mixedRealityController.Description;

            var controllerInputButton = GetControllerInputButton(controllerButtonIdText);
            if (controllerInputButton == ControllerInputButton.Joystick)
            {
                ControllerJoystickChanged?.Invoke(eventData);

                if (EnableLogs)
                {
                    Debug.Log($"Joystick changed Input to:\n{eventData.InputData}", gameObject);
                }
            }
        }

        #endregion

        #region IMixedRealityTeleportHandler-Interface

        /// <summary>
        /// The teleport handlers are empty, so registering with the teleport system in Initialize
        /// triggers no work here.
        /// </summary>
        void IMixedRealityTeleportHandler.OnTeleportRequest(TeleportEventData eventData) { }

        void IMixedRealityTeleportHandler.OnTeleportStarted(TeleportEventData eventData) { }

        void IMixedRealityTeleportHandler.OnTeleportCompleted(TeleportEventData eventData) { }

        void IMixedRealityTeleportHandler.OnTeleportCanceled(TeleportEventData eventData) { }

        #endregion

        #region IMixedRealityPointerHandler

        public void OnPointerDown(MixedRealityPointerEventData eventData) { }

        public void OnPointerDragged(MixedRealityPointerEventData eventData) { }

        public void OnPointerUp(MixedRealityPointerEventData eventData) { }

        /// <summary>
        /// Forwards every pointer click from the input system with no filtering by source or
        /// handedness.
        /// </summary>
        public void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
            PointerClicked?.Invoke(eventData);
        }

        #endregion

        #region IMixedRealityTouchHandler-Interface

        /// <summary>
        /// Forwards every touch start unchanged; the completed and updated touch callbacks below
        /// are empty.
        /// </summary>
        public void OnTouchStarted(HandTrackingInputEventData eventData)
        {
            TouchStarted?.Invoke(eventData);
        }

        public void OnTouchCompleted(HandTrackingInputEventData eventData) { }

        public void OnTouchUpdated(HandTrackingInputEventData eventData) { }

        #endregion
    }
}
