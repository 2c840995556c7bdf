/*
 * An inspector-edited entry that pairs one IsarConnectionStatus value with a localized text and a
 * colour. The server status controller receives a read-only collection of these entries.
 */
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    [System.Serializable]
    public class ConnectionStatusPanelContainer
    {
        [SerializeField]
        private IsarConnectionStatus _status;
        [SerializeField]
        private LocalizedString _localizedString;
        [SerializeField]
        private Color _color;

        public IsarConnectionStatus Status => _status;
        public LocalizedString LocalizedString => _localizedString;
        public Color StatusColor => _color;
    }
}
