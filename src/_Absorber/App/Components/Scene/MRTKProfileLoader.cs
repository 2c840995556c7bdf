/*
 * Picks the Mixed Reality Toolkit configuration profile for the client mode. In Awake it caps the
 * frame rate at 60 and applies the current ClientModeStateManager mode, and while enabled it
 * reapplies the profile on every ClientModeChanged.
 */
using _Absorber.Core.Config;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ViewerState;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;

namespace _Absorber.App.Components.Scene
{
    public class MRTKProfileLoader : MonoBehaviour
    {
        [SerializeField] private MixedRealityToolkitConfigurationProfile oculusProfile;
        [SerializeField] private MixedRealityToolkitConfigurationProfile holoProfile;
        [SerializeField] private MixedRealityToolkitConfigurationProfile remotingProfile;
        [SerializeField] private MixedRealityToolkitConfigurationProfile phoneProfile;
        [SerializeField] private MixedRealityToolkitConfigurationProfile emptyProfile;
        
        [ExecuteAlways]
        void Awake()
        {
            Application.targetFrameRate = 60;
            EnableProfileByAppMode(ClientModeStateManager.Instance.CurrentApplication);
        }

        void OnEnable()
        {
            // Subscribes in OnEnable and unsubscribes in OnDisable, so mode changes made while
            // disabled are missed, and Awake runs only once per object.
            ClientModeStateManager.Instance.ClientModeChanged += OnClientModeChanged;
        }
        
        void OnDisable()
        {
            ClientModeStateManager.Instance.ClientModeChanged -= OnClientModeChanged;
        }

        void OnClientModeChanged(ApplicationMode mode)
        {
            EnableProfileByAppMode(mode);
        }

        private void EnableProfileByAppMode(ApplicationMode mode)
        {
            // UIClient is checked first, so a mode with both flags gets the empty profile; a mode
            // with neither flag leaves the profile unchanged.
            if (mode.HasFlag(ApplicationMode.UIClient))
            {
                EnableUIClientProfile();
            }
            else if (mode.HasFlag(ApplicationMode.ARClient))
            {
                EnableARClientProfile();
            }
        }

        private void EnableUIClientProfile()
        {
            MixedRealityToolkit.SetProfileBeforeInitialization(emptyProfile);
        }

        void EnableARClientProfile()
        {
            MixedRealityToolkit.SetProfileBeforeInitialization(remotingProfile);
        }
    }
}
