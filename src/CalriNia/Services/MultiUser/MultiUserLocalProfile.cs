/*
 * Holds local-network settings in an asset: the connection port with an upper bound for extra
 * instances on one system, the broadcast port and address for session information, a file-transfer
 * port range, and the smooth-transform send interval. The port setters reset negative input to the
 * serialized defaults, while RunSanityCheck checks nothing and always passes.
 */
namespace CalriNia.Services.MultiUser
{
    using UnityEngine;
    using UnityEngine.Serialization;

    [CreateAssetMenu(
    menuName = "CalriNia/Services/Multi-User Service/MultiUserLocalProfile",
    fileName = "DefaultMultiUserLocalProfile",
    order = 31)]
    [HelpURL(
        "https://docs.example/multi-user-service-setup#Local-Configuration-Profile")]
    public class MultiUserLocalProfile : ScriptableObject
    {
        [Header("General Local Settings")]
        [SerializeField]
        [Tooltip("The port to which other clients can connect by tcp or udp")]
        private int _localConnectionPort = 18235;

        /// <summary>
        /// Keeps values saved under the field's earlier name.
        /// </summary>
        [FormerlySerializedAs("_maxPortForAdditionalConnections")]
        [Header("Auto Increment Port Range")]
        [SerializeField]
        [Tooltip("Maximum port that can be used as connection port if multiple instances are on the same system")]
        private int _maxPortForMultiInstances = 18240;

        [SerializeField]
        [Tooltip("The port on which broadcast data (containing session information is sent or received")]
        private int _broadCastPort = 18250;

        [SerializeField]
        [Tooltip("The address session broadcasts are sent to (a loopback address keeps discovery on this machine)")]
        private string _broadCastAddress = "255.255.255.255";

        /// <summary>
        /// Inclusive on both ends: 20000 to 20050 gives a Length of 51 ports.
        /// </summary>
        [FormerlySerializedAs("_additionalTCPPortRange")]
        [SerializeField]
        [Tooltip("Defines a range of ports for additional temporary TCP connections (e.g. file transfers)")]
        private PortRange _fileTransferPortRange = new PortRange(20000, 20050);

        [Header("Smooth Transforms")]
        [SerializeField]
        [Tooltip("Interval in seconds in which smooth updates shall be sent per object")]
        private float _smoothTransformsSendRate = 0.2f;

        public PortRange FileTransferPortRange
        {
            get => _fileTransferPortRange;
            set => _fileTransferPortRange = value;
        }

        public float SmoothTransformsSendRate => _smoothTransformsSendRate;

        public int MaxPortForMultiInstances
        {
            get => _maxPortForMultiInstances;
            // Negative values fall back to 18240, the serialized default; zero and values below
            // LocalConnectionPort are accepted as given.
            set
            {
                if (value < 0)
                {
                    _maxPortForMultiInstances = 18_240;
                    return;
                }

                _maxPortForMultiInstances = value;
            }
        }

        public int LocalConnectionPort
        {
            get => _localConnectionPort;
            // Same rule: a negative value becomes 18235.
            set
            {
                if (value < 0)
                {
                    _localConnectionPort = 18_235;
                    return;
                }

                _localConnectionPort = value;
            }
        }

        public string BroadCastAddress
        {
            get => _broadCastAddress;
            // Stored unchecked; no parsing or validation happens here.
            set => _broadCastAddress = value;
        }

        public int BroadCastPort
        {
            get => _broadCastPort;
            // A negative value becomes 18250; other values are not checked against the other
            // ports.
            set
            {
                if (value < 0)
                {
                    _broadCastPort = 18_250;
                    return;
                }

                _broadCastPort = value;
            }
        }
        /// <summary>
        /// Always succeeds, unlike the cloud profile's check.
        /// </summary>
        public bool RunSanityCheck()
        {
            return true;
        }
    }
}
