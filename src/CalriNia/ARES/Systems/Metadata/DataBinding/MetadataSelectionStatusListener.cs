using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using JetBrains.Annotations;
using UnityEngine;

namespace CalriNia.ARES.Systems.Metadata.DataBinding
{
    /// <summary>
    /// Determines which of the available child <see cref="GameObject"/>s will be enabled and disabled, depending on a
    /// <see cref="MetadataSelectionStatus"/>.
    /// The <see cref="GameObject"/>s which will be enabled or disabled, are to be manually assigned via the inspector.
    /// The <see cref="GameObject"/> with the matching <see cref="MetadataSelectionStatus"/> will be enabled, while
    /// all other <see cref="GameObject"/>s will be disabled.
    /// </summary>
    [RequireComponent(typeof(MetadataSelectionStatusMethodInvocationBinder))]
    public class MetadataSelectionStatusListener : MonoBehaviour
    {
        /// <summary>
        /// All four references must be assigned in the inspector, because SetSelectionStatusState
        /// calls SetActive on each of them on every call.
        /// </summary>
        [SerializeField]
        private GameObject _noSelectedObjectText;
        [SerializeField]
        private GameObject _noMetaDataAvailableText;
        [SerializeField]
        private GameObject _selectedMetadataNodeText;
        [SerializeField]
        private GameObject _metadataAreDisabledText;

        /// <summary>
        /// Enables the <see cref="GameObject"/> matching the given <see cref="MetadataSelectionStatus"/> and disables all others.
        /// </summary>
        [UsedImplicitly]
        public void SetSelectionStatusState(MetadataSelectionStatus status)
        {
            // Every object is toggled on each call, so for any status listed here exactly one
            // object stays active. A status outside these five disables all four.
            _noSelectedObjectText.SetActive(status == MetadataSelectionStatus.NoSelection);
            _noMetaDataAvailableText.SetActive(status == MetadataSelectionStatus.NoMetadata);
            // PendingMetadata and Metadata share one object, so the same text shows while an
            // import is running and after it has finished.
            _selectedMetadataNodeText.SetActive(status == MetadataSelectionStatus.PendingMetadata || status == MetadataSelectionStatus.Metadata);
            _metadataAreDisabledText.SetActive(status == MetadataSelectionStatus.MetadataDisabled);
        }
    }
}
