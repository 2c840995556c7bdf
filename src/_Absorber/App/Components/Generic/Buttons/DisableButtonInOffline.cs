/*
 * Enables a button only while the application settings report a Connected online status and
 * disables it otherwise, following each status change until the component is destroyed.
 */
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Visual.Abstractions;
using UnityEngine;

namespace _Absorber.App.Components.Generic.Buttons
{
    public class DisableButtonInOffline : MonoBehaviour
    {
        private IGenericButton _button;

        public void Awake()
        {
            // Looks up the button through its interface on the same object; the calls in
            // UpdateButton need it to be present.
            _button = GetComponent<IGenericButton>();
            
            MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.OnlineStatusChange += UpdateButton;
            // Applies the current status at once, since the event reports only later changes.
            UpdateButton(MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.CurrentOnlineStatus);
        }

        public void OnDestroy()
        {
            MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.OnlineStatusChange -= UpdateButton;
        }
        
        private void UpdateButton(ApplicationSettingsManager.OnlineStatus status)
        {
            if (status == ApplicationSettingsManager.OnlineStatus.Connected)
            {
                _button.Enable();
                return;
            }
            
            _button.Disable();
        }
    }
}
