/*
 * Holds a hidden serialized flag for listening for metadata in an asset created from the menu, and
 * raises MetadataEnabledStateChanged with the new value when the private setter gets a different
 * value.
 */
using System;
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;

namespace CalriNia.Services.MetadataProviderService
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Metadata Provider Service/Metadata Provider Service Configuration", fileName = "CalriNiaMetadataProviderServiceConfiguration", order = 20)]
    public class CalriNiaMetadataProviderServiceConfiguration : BaseCalriNiaMetadataServiceConfiguration
    {
        [SerializeField]
        [HideInInspector]
        private bool _enableListeningForMetadata;

        public bool IsListeningForMetadataEnabled
        {
            get => _enableListeningForMetadata;
            // The event fires before the field is written, so a handler reading
            // IsListeningForMetadataEnabled still sees the old value; setting the same value again
            // raises nothing.
            private set
            {
                if (value != _enableListeningForMetadata)
                    OnMetadataEnabledStateChanged(value);
                _enableListeningForMetadata = value;
            }
        }

        public event Action<bool> MetadataEnabledStateChanged;
        

        private void OnMetadataEnabledStateChanged(bool value)
        {
            MetadataEnabledStateChanged?.Invoke(value);
        }
    }
}
