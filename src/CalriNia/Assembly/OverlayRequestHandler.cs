/*
 * Keeps an MRTK Interactable toggle and the AppManager overlay setting in step both ways. Clicks
 * send the toggle state to AppManager, and OverlaySettingUpdated events push outside changes back
 * onto the button.
 */
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.UI;

namespace CalriNia.Assembly
{
    public class OverlayRequestHandler : UnityEngine.MonoBehaviour
    {
        private Interactable _interactable;

        private void Awake()
        {
            AppManager.OverlaySettingUpdated += AppManager_OverlaySettingUpdated;

            _interactable = GetComponent<Interactable>();
            _interactable.OnClick.AddListener(RequestOverlayToggle);

            // Both IsToggled and the Toggled state are set so the button starts out showing the
            // current static setting.
            _interactable.IsToggled = AppManager.DoOverlayRealPendant;
            _interactable.SetState(InteractableStates.InteractableStateEnum.Toggled,
                AppManager.DoOverlayRealPendant);
        }

        private void AppManager_OverlaySettingUpdated(bool newOverlayState)
        {
            if (newOverlayState != _interactable.IsToggled)
            {
                _interactable.IsToggled = newOverlayState;
                _interactable.SetState(InteractableStates.InteractableStateEnum.Toggled,
                    newOverlayState);
            }
        }

        private void RequestOverlayToggle()
        {
            Singleton<AppManager>.Instance.ApplyOverlaySetting(_interactable.IsToggled);
        }

        private void OnDestroy()
        {
            // The event is static, so it is removed here to stop calls into a destroyed handler.
            AppManager.OverlaySettingUpdated -= AppManager_OverlaySettingUpdated;
        }
    }
}
