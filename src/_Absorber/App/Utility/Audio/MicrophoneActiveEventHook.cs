/*
 * Raises onMuteToggledEvent with the audio port from the application settings singleton, turned
 * into a string, so listeners wired in the inspector receive that port.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.App.Utility.Audio
{
    public class MicrophoneActiveEventHook : MonoBehaviour
    {
        public UnityEvent<string> onMuteToggledEvent = new();
        
        public void ActivateMic()
        {
            onMuteToggledEvent?.Invoke(MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.PlayerSettings.AudioPort.ToString());
        }
    }
}
