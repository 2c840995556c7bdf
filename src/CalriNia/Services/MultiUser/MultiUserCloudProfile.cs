/*
 * Holds cloud-mode settings in an asset: the Photon server settings reference, a lobby name and
 * the smooth-transform send interval.
 */
namespace CalriNia.Services.MultiUser
{
    using UnityEngine;

    /// <summary>
    /// Settings for cloud mode, created as an asset from the CalriNia menu.
    /// </summary>
    [CreateAssetMenu(
    menuName = "CalriNia/Services/Multi-User Service/MultiUserCloudProfile",
    fileName = "DefaultMultiUserCloudProfile",
    order = 31)]
    [HelpURL(
        "https://docs.example/multi-user-service-setup#Cloud-Configuration-Profile")]
    public class MultiUserCloudProfile : ScriptableObject
    {
        [Header("Photon Settings")]
        [SerializeField]
        [Tooltip("Photon's own server settings profile")]
        private global::Photon.Pun.ServerSettings _serverSettings;

        /// <summary>
        /// Exposed through LobbyID, whose setter stores any string unchecked.
        /// </summary>
        [SerializeField]
        [Tooltip("Default lobby name used by MultiUserLobbyBasedPhotonSessionHandler")]
        private string _lobbyID = "Jehehe!";

        /// <summary>
        /// Seconds between smooth updates per object; 0.2 means five updates per second.
        /// </summary>
        [Header("Transform Settings")]
        [SerializeField]
        [Tooltip("Interval in seconds in which smooth updates shall be sent per object")]
        private float _smoothTransformsSendRate = 0.2f;

        public float SmoothTransformsSendRate => _smoothTransformsSendRate;

        public global::Photon.Pun.ServerSettings ServerSettings => _serverSettings;

        public string LobbyID
        {
            get => _lobbyID;
            set => _lobbyID = value;
        }

        /// <summary>
        /// A blank lobby name only logs a warning and still passes; a missing server settings
        /// reference logs an error and fails.
        /// </summary>
        public bool RunSanityCheck()
        {

            if (string.IsNullOrWhiteSpace(LobbyID))
            {
                Debug.LogWarning("LobbyID is empty!", this);
            }

            // Unity's bool conversion also treats an unassigned or destroyed asset reference as
            // missing.
            if (!ServerSettings)
            {
                Debug.LogError("ServerSettings is not referenced!", this);
                return false;
            }
            return true;
        }
    }
}
