/*
 * Shows a remote device's WebRTC video stream and can keep the window in front of the user while
 * steering the device's camera gimbal to follow the head. Start hooks the peer connection's
 * initialized and shutdown events; Init sets the signaler address, the remote peer id, the
 * gimbaled camera and the starting yaws that the later methods read. WaitForPeerConnection starts
 * signaling once the peer connection is ready. ToggleHeadLock starts or cancels SyncToHeadPos,
 * which moves the window every frame and sends a gimbal request every updateFrame frames.
 */
using System.Threading;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Managers.Network;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.WebRTC.Unity;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.Infrastructure.Managers.VideoPlayer
{
    public class VideoPlayerWindow : MonoBehaviour
    {
        [SerializeField] private NodeDssSignaler _nodeDssSignaler;
        [SerializeField] private Renderer         _targetRenderer;
        public                   string           DeviceId;
        public                   string           RemotePeerId;
        [SerializeField] protected       float            distToEyes = .666f;
        protected GimbaledCamera          gimbalCam;
        protected float                   _initCameraYaw;
        protected float                   _initGimbalYaw;

        private const string                       _kLastRemotePeerId = "lastRemotePeerId";
        private       CancellationTokenSource      _activeRoutine     = new CancellationTokenSource();
        private       bool                         _headLock;
        private       MatchPosition                posMatcher;
        
        [Header("Camera Gimbal Settings")]
        [SerializeField] protected float          pitchOffset;
        [SerializeField] protected float          minPitch;
        [SerializeField] protected float          maxPitch = 360f;
        [SerializeField] protected float          minRoll;
        [SerializeField] protected float          maxRoll = 360f;
        [SerializeField] protected float          minYaw;
        [SerializeField] protected float          maxYaw = 360f;
        [SerializeField] protected float          updateFrame = 60;

        protected virtual void Start()
        {
            // Destroy takes effect at the end of the frame, so the rest of Start still runs on a
            // client.
            if( AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.IsRunningClient)
                Destroy(gameObject);
            
            posMatcher = GetComponent<MatchPosition>();

            var      peerConn                       = GetComponentInChildren<PeerConnection>();
            UnityEvent networkManScanInitializedEvt = peerConn.OnInitialized;
            networkManScanInitializedEvt.AddListener(WaitForPeerConnection);

            UnityEvent networkManScanShutdownEvt = peerConn.OnShutdown;
            networkManScanShutdownEvt.AddListener(OnShutdown);
        }

        public void Init()
        {
            // The signaling server is assumed to listen on port 3000 of the device's IP address.
            _nodeDssSignaler.HttpServerAddress = $"http://{MonoBehaviourSingleton<DeviceManager>.Instance.DeviceData[DeviceId].IpEndpoint.Address}:3000/";

            // With no explicit remote peer id, the device id is used as the peer id.
            if (string.IsNullOrEmpty(RemotePeerId))
            {
                RemotePeerId = DeviceId;
            }

            gimbalCam      = GetComponentInParent<UniversalDevice>().GetComponentInChildren<GimbaledCamera>();
            _initCameraYaw = UnityEngine.Camera.main.transform.rotation.eulerAngles.y;
            // Without a gimbaled camera the starting gimbal yaw is taken as 0.
            _initGimbalYaw = gimbalCam?.GetGimbalRotation().eulerAngles.y ?? 0;
        }

        public void WaitForPeerConnection()
        {
            // Signaling only starts when a device is set; the peer id is also saved to PlayerPrefs
            // under the fixed key.
            if (!string.IsNullOrEmpty(DeviceId))
            {
                PlayerPrefs.SetString(_kLastRemotePeerId, RemotePeerId);
                _nodeDssSignaler.RemotePeerId = RemotePeerId;
                _nodeDssSignaler.PeerConnection.StartConnection();
            }
        }

        public void OnShutdown()
        {
            // Null-conditional calls let shutdown run even if no peer was ever created.
            _nodeDssSignaler.PeerConnection?.Peer?.Close();
            _nodeDssSignaler.PeerConnection?.Peer?.Dispose();
        }

        public void UpdateFrustrum(float fov, float aspectRatio, float distToCam)
        {
            float height                 = 2 * distToCam * Mathf.Tan(fov * .5f * Mathf.Deg2Rad);
            float width                  = height * aspectRatio;
            _targetRenderer.transform.localScale = new Vector3(width, height, 1);
        }

        /// <summary>
        /// Cancels any running sync loop first, so at most one loop runs at a time. MatchPosition
        /// gets the old head-lock value before the flip, so turning head lock on disables it and
        /// turning it off enables it again.
        /// </summary>
        public void ToggleHeadLock()
        {
            // Ensure previous routine halted
            _activeRoutine.Cancel();

            if (posMatcher)
            {
                posMatcher.enabled = _headLock;
            }

            _headLock = !_headLock;

            if (_headLock)
            {
                _activeRoutine = new CancellationTokenSource();
                SyncToHeadPos(_activeRoutine.Token).Forget();
            }
        }

        /// <summary>
        /// Counts frames so the gimbal is updated less often than the window; with updateFrame 60
        /// the window moves every frame and one gimbal request goes out every 60 frames.
        /// </summary>
        public async UniTaskVoid SyncToHeadPos(CancellationToken cancelToken)
        {
            var device  = GetComponentInParent<UniversalDevice>();
            var counter = 0;
            while (!cancelToken.IsCancellationRequested)
            {
                await UniTask.NextFrame();
                counter++;
                SetVideoWindowPosition();

                if (counter >= updateFrame)
                {
                    counter = 0;
                    SetCameraGimbal(device);
                }
            }
        }

        protected virtual void SetCameraGimbal(UniversalDevice device)
        {
            var pitch = UnityEngine.Camera.main.transform.rotation.eulerAngles.x;
            var roll = UnityEngine.Camera.main.transform.rotation.eulerAngles.z;
            var yaw = UnityEngine.Camera.main.transform.rotation.eulerAngles.y;
               
            // Gimbal yaw is its starting yaw plus how far the head has turned since Init; for
            // starting camera yaw 30, starting gimbal yaw 100 and current head yaw 50, the request
            // yaw is 120. Pitch and roll are passed through unchanged.
            var localYaw = _initGimbalYaw + (yaw - _initCameraYaw);

            device.SendGimbalRequest(Quaternion.Euler(
                pitch,
                localYaw,
                roll));
        }
        
        /// <summary>
        /// Maps the gimbal's yaw back into head space, the inverse of SetCameraGimbal's offset:
        /// gimbal yaw 120 gives 120 + 30 − 100 = 50. The position uses the window's forward before
        /// the new rotation is applied.
        /// </summary>
        protected virtual void SetVideoWindowPosition()
        {
            var rot = gimbalCam.GetGimbalRotation().eulerAngles;
            rot.y += _initCameraYaw - _initGimbalYaw;
            
            var dir = Quaternion.Euler(rot);
            transform.SetPositionAndRotation(UnityEngine.Camera.main.transform.position + (transform.forward * distToEyes),
                dir);
        }
    }
}
