/*
 * Adds device-type filtering to settings header tabs. After the base tab setup, a tab that
 * IsVrHeader reports gets an InteractableDeviceTypeEnabler on its first child Interactable, fed
 * the VR stream types; one that IsArHeader reports gets another with the AR stream types. A tab
 * matching both receives two enablers.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.UserInterface;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
    public class SettingsMenuFlatHeader : SettingsFlatHeader<SettingsManager>
    {
        protected override void ConfigureHeaderTab(int headerIndex)
        {
            base.ConfigureHeaderTab(headerIndex);
            if (IsVrHeader(headerIndex))
            {
                // GetComponentInChildren returns the first Interactable found, so only that object
                // receives the enabler.
                var interactable = ConfigTabs[headerIndex].GetComponentInChildren<global::Microsoft.MixedReality.Toolkit.UI.Interactable>().gameObject;
                var interactableDeviceTypeEnabler = interactable.AddComponent<InteractableDeviceTypeEnabler>();
                interactableDeviceTypeEnabler.SetSupportedStreamType(_vrSupportedTypes);
            }
            if (IsArHeader(headerIndex))
            {
                var interactable = ConfigTabs[headerIndex].GetComponentInChildren<global::Microsoft.MixedReality.Toolkit.UI.Interactable>().gameObject;
                var interactableDeviceTypeEnabler = interactable.AddComponent<InteractableDeviceTypeEnabler>();
                interactableDeviceTypeEnabler.SetSupportedStreamType(_arSupportedTypes);
            }
        }
        [UnityEngine.SerializeField] private List<StreamType> _vrSupportedTypes;
        [UnityEngine.SerializeField] private List<StreamType> _arSupportedTypes;
    }
}
