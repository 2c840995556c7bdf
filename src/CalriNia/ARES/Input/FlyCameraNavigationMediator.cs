/*
 * Moves a play-space object with the controller joystick according to a fly mode chosen by the
 * user, and stores that mode in the virtual reality settings category. Initialize loads the saved
 * mode, subscribes to controller and platform events, and records the object's pose. SetFlyMode is
 * the one place that turns on teleport or one of the two fly flags. Toggling cycles the mode,
 * shows a message panel for one second, saves the mode and refreshes any settings UI. A transform
 * listener on the moved object lets the mediator restore its last recorded pose on devices other
 * than HoloLens2.
 */
using System;
using System.Collections;

using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Isar.Native;
using CalriNia.Services.ApplicationSettingsProvider;

using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;

using UnityEngine;

using Zenject;

namespace CalriNia.ARES.Input
{
    public class FlyCameraNavigationMediator : BaseCalnoDexMediator
    {
        [SerializeField]
        private float _moveSpeed = 0.05f;

        [SerializeField]
        private GameObject _objectToMove;

        [SerializeField]
        private FlyModeMessagePanel _flyModeModeMessagePanel;

        /// <summary>
        /// Pose recorded after each transform change, used to undo changes when the device is not
        /// HoloLens2.
        /// </summary>
        Vector3 _lastObjectPosition = Vector3.zero;
        Quaternion _lastObjectRotation = Quaternion.identity;

        [Inject]
        private HandControllerInputMediator _handControllerInputMediator;

        [Inject]
        private SettingsIOMediator _settingsIOMediator;

        private AresSettingSerializer _aresSettingSerializer;

        private ICalriNiaPlatformProvider _platformProvider;
        private IsarDeviceType _currentDeviceType;

        public bool IsFreeFlyEnable { get; private set; }
        public bool IsHorizontalFlyEnable { get; private set; }

        /// <summary>
        /// True when either fly flag is set; teleport does not count, so joystick flying stays off
        /// in teleport mode.
        /// </summary>
        private bool _isFlyModeEnable
        {
            get
            {
                return IsFreeFlyEnable || IsHorizontalFlyEnable;
            }
        }

        public VrFlyMode CurrentFlyMode { get; private set; }

        private Coroutine _currentCoroutine;

        private TransformChangedListener _transformChangedListener;

        public override void Initialize()
        {
            base.Initialize();

            // Settings are read and written through this serializer, so it must exist before
            // GetFlyModeFromSavedData below.
            _aresSettingSerializer = new AresSettingSerializer(SettingCategory.VirtualReality.Id, _settingsIOMediator);

            _handControllerInputMediator.ControllerJoystickChanged += VrControllerJoystickChanged;
            _handControllerInputMediator.ControllerInputButtonDown += HandControllerInputMediator_InputButtonDown;
            // This runs before _currentDeviceType is read from the platform provider, so the saved
            // mode is applied without any device check.
            CurrentFlyMode = GetFlyModeFromSavedData();
            SetFlyMode(CurrentFlyMode);

            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
            _currentDeviceType = _platformProvider.MixedRealityPlatform.RemoteDeviceType;

            // With no object assigned, the method stops after logging. No pose is recorded and no
            // transform listener is subscribed, but the controller and platform subscriptions
            // above stay active.
            if (_objectToMove == null)
            {
                Debug.LogError(string.Format("{0} is null, Please assign MixedRealityPlaySpace game object in the inspector", _objectToMove));
                return;
            }

            _lastObjectPosition = _objectToMove.transform.position;
            _lastObjectRotation = _objectToMove.transform.rotation;

            _transformChangedListener = _objectToMove.GetComponent<TransformChangedListener>();
            if (_transformChangedListener != null)
            {
                _transformChangedListener.OnChanged += TransformChangedListener_Changed;
            }
        }


        void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform e)
        {
            _currentDeviceType = e.RemoteDeviceType;

            // A platform change forces mode None and saves it, unless the new device is HoloLens2.
            SetNoneFlyModeInAr();
        }

        private void SetNoneFlyModeInAr()
        {
            if (_currentDeviceType == IsarDeviceType.HoloLens2)
            {
                return;
            }

            CurrentFlyMode = VrFlyMode.None;
            SetFlyMode(CurrentFlyMode);
            SaveFlyModeSetting();
        }

        void TransformChangedListener_Changed()
        {
            // On devices other than HoloLens2, any change is undone by restoring the last pose.
            // The pose is then recorded again, so on HoloLens2 the latest change becomes the new
            // baseline.
            if (_currentDeviceType != IsarDeviceType.HoloLens2)
            {
                ResetObjectPositionAndRotation();
            }

            _lastObjectPosition = _objectToMove.transform.position;
            _lastObjectRotation = _objectToMove.transform.rotation;
        }

        private void ResetObjectPositionAndRotation()
        {
            _objectToMove.transform.SetPositionAndRotation(_lastObjectPosition, _lastObjectRotation);
        }

        public VrFlyMode GetFlyModeFromSavedData()
        {
            // Reads the stored integer with default 0 and casts it straight to the enum, so an
            // unsaved setting yields the mode whose value is 0.
            return (VrFlyMode)_aresSettingSerializer.GetData("FlyMode", 0);
        }

        public void SaveFlyModeSetting()
        {
            _aresSettingSerializer.SetData("FlyMode", (int)CurrentFlyMode);
        }

        private void HandControllerInputMediator_InputButtonDown(ControllerInputButton button, InputEventData eventData)
        {
            // Button mode switching only happens on HoloLens2, where Y on the left controller or B
            // on the right cycles the mode.
            if (_currentDeviceType != IsarDeviceType.HoloLens2)
            {
                return;
            }

            if (button == ControllerInputButton.LeftButtonY || button == ControllerInputButton.RightButtonB)
            {
                ToggleFlyMode();
            }
        }

        private void ToggleFlyMode()
        {
            ShowMessagePanel();

            int i = (int)CurrentFlyMode + 1;

            // Wraps past the last enum value: with four values, mode 3 becomes 4 % 4 = 0.
            i = i % Enum.GetValues(typeof(VrFlyMode)).Length;

            CurrentFlyMode = (VrFlyMode)i;

            SetFlyMode(CurrentFlyMode);

            SaveFlyModeSetting();

            UpdateSettingsPanel();
        }

        private void UpdateSettingsPanel()
        {
            // Finds a settings UI in the scene, if one exists, so it shows the mode changed from
            // the controller.
            var vrCustomSettingsUi = FindObjectOfType<VrCustomSettingsUi>();

            if (vrCustomSettingsUi != null)
            {
                vrCustomSettingsUi.UpdateFlyModeUi();
            }
        }

        private void ShowMessagePanel()
        {
            // Stopping the running coroutine restarts the timer, so quick repeated toggles keep
            // the panel open until one second after the last one.
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
                _currentCoroutine = null;
            }
            _currentCoroutine = StartCoroutine(ShowMessagePanelCoroutine());
        }

        private IEnumerator ShowMessagePanelCoroutine()
        {
            _flyModeModeMessagePanel.OpenGui();

            yield return new WaitForSeconds(1);

            _flyModeModeMessagePanel.CloseGui();
        }

        public void SetFlyMode(VrFlyMode flyMode)
        {
            CurrentFlyMode = flyMode;

            // Clearing every mode first keeps at most one of teleport, free fly and horizontal fly
            // active.
            DisableAllModes();

            switch (flyMode)
            {
                case VrFlyMode.Teleport:
                    _handControllerInputMediator.IsTeleportEnabled = true;
                    break;
                case VrFlyMode.FreeFly:
                    IsFreeFlyEnable = true;
                    break;
                case VrFlyMode.HorizontalFly:
                    IsHorizontalFlyEnable = true;
                    break;
                case VrFlyMode.None:
                    break;
                default:
                    break;
            }
        }

        private void DisableAllModes()
        {
            _handControllerInputMediator.IsTeleportEnabled = false;
            IsFreeFlyEnable = false;
            IsHorizontalFlyEnable = false;
        }

        private void VrControllerJoystickChanged(InputEventData<Vector2> eventData)
        {
            if (!_isFlyModeEnable || _currentDeviceType != IsarDeviceType.HoloLens2)
            {
                return;
            }

            var value = eventData.InputData;

            // Picks the controller whose joystick moved; any other handedness gives null and no
            // movement.
            var controllerTransform = eventData.Handedness == Handedness.Left ? _handControllerInputMediator.LeftControllerObject.transform :
                eventData.Handedness == Handedness.Right ? _handControllerInputMediator.RightControllerObject.transform : null;

            if (controllerTransform == null)
            {
                return;
            }
            // Moves along the controller's forward axis scaled by the stick's vertical value, so a
            // negative value moves backward. With speed 0.05, y = 1 and forward (0, 0.6, 0.8), the
            // result is (0, 0.03, 0.04). Horizontal mode drops the y component, giving (0, 0,
            // 0.04).
            var flyDirection = controllerTransform.forward * _moveSpeed * value.y;

            if (IsHorizontalFlyEnable)
            {
                flyDirection = new Vector3(flyDirection.x, 0, flyDirection.z);
            }

            _objectToMove.transform.position += flyDirection;
        }

        private void OnDestroy()
        {
            // Unsubscribes only from sources that are set, since Initialize may have returned
            // before subscribing the transform listener.
            if (_transformChangedListener != null)
            {
                _transformChangedListener.OnChanged -= TransformChangedListener_Changed;
            }

            if (_handControllerInputMediator != null)
            {
                _handControllerInputMediator.ControllerJoystickChanged -= VrControllerJoystickChanged;
                _handControllerInputMediator.ControllerInputButtonDown -= HandControllerInputMediator_InputButtonDown;
            }

            if (_platformProvider != null)
            {
                _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
            }
        }
    }
}
