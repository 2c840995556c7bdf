/*
 * Places a video window in front of a device's gimbal camera, sizes it to fill that camera's view,
 * and keeps a local play/pause state that it announces through events and signals.
 * InitVideoStreamer stores the owner and starts InitAsync. InitAsync waits for the device to be
 * built and the object spawned, then registers update jobs that pair this transform with the
 * device's chaser target and the gimbal camera. It then replays any play or stop request that
 * arrived early. From then until despawn, UpdatePlaneSize runs after each late update: the owner
 * clamps the window distance and shares it through owner-written network variables, and every peer
 * rebuilds the window and canvas from them.
 */
using System;
using System.Threading;
using _Absorber.Core.Devices.Messages.MessageStructs;
using MessageStructs = _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Utility.VideoStream.Abstract;
using Cysharp.Threading.Tasks;
using Plugins.Doozy.Runtime.SignalUtility;
using Doozy.Runtime.Signals;
using JobIt.Runtime.Impl.JobScheduler;
using JobScheduler = JobIt.Runtime.Impl.JobScheduler;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.Infrastructure.Utility.VideoStream.Impl
{
    [AbsLog("")]
    public class GimbalVideoStreamer : AbsNetworkBehaviour, IVideoStreamer
    {
        [SerializeField] private GameObject videoWindow;
        [SerializeField] private Transform renderCanvas;

        /// <summary>
        /// Buffer reused on every UpdatePlaneSize call, filled in place by CalculateFrustumCorners
        /// with the four view corners.
        /// </summary>
        private readonly Vector3[] _corners = new Vector3[4];
        /// <summary>
        /// Full viewport rect, so the corners span the camera's whole view.
        /// </summary>
        private readonly Rect _rect = new (0f, 0f, 1f, 1f);

        /// <summary>
        /// Distance from the gimbal camera to the video window in local units. Only the owner
        /// writes it; every peer reads it to place the window.
        /// </summary>
        private readonly NetworkVariable<float> _camDist = new (0.5f, writePerm: NetworkVariableWritePermission.Owner);
        /// <summary>
        /// When true, the window is placed along local up instead of forward. The owner sets it
        /// when the camera angle drops below MinCamAngle.
        /// </summary>
        private readonly NetworkVariable<bool> _camAbove = new (false, writePerm: NetworkVariableWritePermission.Owner);
        
        private MessageStructs.NetworkVideoStreamInformation _currentData;
        private SignalProcessor<StreamId.MapLocatables, IMapLocatable> _playProcessor;

        private UniversalDevice _device;
        private GimbaledCamera _gimbal;
        private const float MinDistForward = 0.1f;
        private const float DistanceEpsilon = 0.001f;
        /// <summary>
        /// 15 degrees in radians (about 0.26), used as the lower bound for the sine-based camAngle
        /// in UpdatePlaneSize.
        /// </summary>
        private const float MinCamAngle = 15f * Mathf.Deg2Rad;

        /// <summary>
        /// Set at the end of InitAsync and cleared on despawn. While false, PlayStream and
        /// StopStream only record the request in _initState.
        /// </summary>
        private bool _initComplete;
        private bool _initState;
        public bool IsPlaying { get; private set; }

        private static Lazy<ILogger> _loggerLazy = new (() => ZLog.GetLogger<GimbalVideoStreamer>());
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at Unity's subsystem registration stage at play start. Replacing an already-created
        /// Lazy makes the next Logger access fetch a fresh logger rather than reuse one held in a
        /// static from an earlier run.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GimbalVideoStreamer>());
            }
        }

        public UnityEvent onPlayEvent = new ();
        public UnityEvent onPauseEvent = new ();
        public UnityEvent onStreamInformationReady = new ();
        public UniversalMapLocatable Owner { get; private set; }

        /// <summary>
        /// Until spawned, returns a default struct instead of the stored data.
        /// </summary>
        public MessageStructs.NetworkVideoStreamInformation StreamInformation
        {
            get
            {
                if (!IsSpawned)
                {
                    return new MessageStructs.NetworkVideoStreamInformation();
                }
                return _currentData;
            }
        }

        private void Awake()
        {
            // Listens for PlayStream signals, including the ones this class sends itself;
            // OnPlayStreamEvent decides what to do with them.
            _playProcessor = new SignalProcessor<StreamId.MapLocatables, IMapLocatable>(StreamId.MapLocatables.PlayStream);
            _playProcessor.DataReceived += OnPlayStreamEvent;
        }

        public void OnStreamError(string errorCode)
        {
        }

        /// <summary>
        /// Owner is stored even when it is not a UniversalDevice. In that case an error is logged
        /// and InitAsync never starts, so _initComplete stays false.
        /// </summary>
        public void InitVideoStreamer(UniversalMapLocatable owner)
        {
            Owner = owner;
            if (owner is not UniversalDevice ownerDevice)
            {
                Logger.Error(this, "This component can only be attached to a device with a gimbal");
                return;
            }
            _device = ownerDevice;
            Logger.Debug(this, $"Owner set to {Owner.baseBlueprint.BlueprintName}");
            InitAsync(destroyCancellationToken).Forget();
        }

        private async UniTaskVoid InitAsync(CancellationToken token)
        {
            // Polled every frame until the device is fully built and this object is spawned, or
            // the object is destroyed.
            await UniTask.WaitUntil(() => _device.IsFullyBuilt && IsSpawned,
                    cancellationToken: token);

            if (token.IsCancellationRequested)
            {
                return;
            }

            // The gimbal is looked up among the device's children.
            _gimbal = _device.GetComponentInChildren<GimbaledCamera>();
            if (_gimbal == null)
            {
                Logger.Error(this, "This component can only be attached to a device with a gimbal");
                return;
            }

            var gimbalCam = _gimbal.GimbalCam;


            var posElement = new MatchPositionJobElement()
            {
                mover = transform,
                setter = _device.ChaserTarget.transform
            };

            JobScheduler.UpdateJobScheduler.Register<MatchPositionJob, MatchPositionJobElement>(this, posElement);

            var element = new MatchRotationJobElement()
            {
                parent = gimbalCam.transform,
                child = transform
            };

            JobScheduler.UpdateJobScheduler.Register<MatchRotationJob, MatchRotationJobElement>(this, element);

            if (IsOwner)
            {
                // Initial distance is the owner's relative altitude converted to Unity meters,
                // then divided by the camera's lossy x scale. For example, if 50 m converts to 50
                // Unity meters and the scale is 2, the window starts 25 local units forward.
                var altitude = Owner.MapCoords.RelativeAltitude;

                //convert the altitude to Unity and set to x-lossyScale so we can convert to local units for screen
                float screenDist =
                    LocationMapService.Instance.RealWorldMetersToUnityMeters(altitude) / gimbalCam.transform.lossyScale.x;

                videoWindow.transform.localPosition = (Vector3.forward * screenDist);
                _camDist.Value = screenDist;
                _camAbove.Value = false;
            }
            
            
            // Two frames pass before init is marked complete, so early requests are replayed only
            // after that.
            await UniTask.NextFrame(token);
            await UniTask.NextFrame(token);
            
            _initComplete = true;
            // Replays the last request made before init. _initState defaults to false, so
            // StopStream runs and returns at its IsPlaying check.
            if (_initState)
            {
                PlayStream();
            }
            else
            {
                StopStream();
            }
            

            // Bound to the despawn token; the loop also ends once OnNetworkDespawn clears
            // _initComplete.
            UpdatePlaneSizeAsync(despawnCancellationToken).Forget();
        }

        /// <summary>
        /// A distance of 0 means keep the window's current distance along its active axis. The
        /// owner clamps the value and publishes it; all peers then lay out the window from the
        /// shared values.
        /// </summary>
        public void UpdatePlaneSize(float distance = 0f)
        {
           
            if (_gimbal == null)
            {
                return;
            }
            
            if (IsOwner)
            {
                if (distance == 0f)
                {
                    var pos = videoWindow.transform.localPosition;
                    distance = !_camAbove.Value ? pos.z : pos.y;
                }

                var alt = Owner.MapCoords.RelativeAltitude;
                // camAngle is the absolute sine of the window's pitch. Only the call that flips
                // _camAbove to true raises it to MinCamAngle; later shallow angles keep their own
                // value until the angle reaches MinCamAngle and _camAbove flips back.
                var camAngle = Mathf.Abs(Mathf.Sin(videoWindow.transform.eulerAngles.x * Mathf.Deg2Rad));
                if (camAngle < MinCamAngle && !_camAbove.Value)
                {
                    camAngle = MinCamAngle;
                    _camAbove.Value = true;
                }
                else if (camAngle >= MinCamAngle && _camAbove.Value)
                {
                    _camAbove.Value = false;
                }
                // The upper bound is altitude in local units divided by camAngle, with a floor of
                // 0.1. For example, 20 local units at camAngle 0.5 gives 40, so a requested 60 is
                // clamped to 40.
                var maxForward = LocationMapService.Instance.RealWorldMetersToUnityMeters(alt) / videoWindow.transform.lossyScale.x;
                maxForward /= camAngle;
                maxForward = Mathf.Max(Mathf.Abs(maxForward), MinDistForward);

                distance = Mathf.Clamp(distance, MinDistForward, maxForward);

                // Changes of 0.001 or less are dropped so the network variable is not written for
                // tiny movements.
                if (Mathf.Abs(_camDist.Value - distance) > DistanceEpsilon)
                {
                    _camDist.Value = distance;
                }
            }


            // Runs on every peer, so non-owners follow the owner's replicated distance and axis.
            var dirVector = _camAbove.Value ? Vector3.up : Vector3.forward;
            videoWindow.transform.localPosition = (dirVector * _camDist.Value);
            videoWindow.transform.localRotation = Quaternion.identity;
            videoWindow.transform.localScale = Vector3.one;
            // Corners are computed in camera space at the window distance. Index 0 and index 2 are
            // opposite corners (bottom-left and top-right), so their difference gives the visible
            // width and height.
            _gimbal.GimbalCam.CalculateFrustumCorners(
                _rect,
                _camDist.Value,
                Camera.MonoOrStereoscopicEye.Mono,
                _corners
            );

            var diff = _corners[0] - _corners[2];
            var x = Mathf.Abs(diff.x);
            var y = Mathf.Abs(diff.y);

            // Only x is checked; a NaN or infinite width leaves the canvas at its previous scale.
            if (float.IsNaN(x) || float.IsInfinity(x))
            {
                return;
            }

            renderCanvas.localPosition = Vector3.zero;
            renderCanvas.localScale = new Vector3(x, y, x);

            if (renderCanvas is RectTransform rt)
            {
                rt.sizeDelta = Vector2.one;
            }
        }

        public override void OnNetworkDespawn()
        {
            // Jobs are withdrawn only if InitAsync registered them.
            if (_initComplete)
            {
                JobScheduler.UpdateJobScheduler
                    .Withdraw<MatchPositionJob, MatchPositionJobElement>(this);
                JobScheduler.UpdateJobScheduler
                    .Withdraw<MatchRotationJob, MatchRotationJobElement>(this);
            }

            _initComplete = false;

            // Clears every subscriber to stream state changes.
            OnStreamStateChange = null;
        }

        private async UniTaskVoid UpdatePlaneSizeAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested && IsSpawned && _initComplete)
            {
                await UniTask.Yield(PlayerLoopTiming.PostLateUpdate, cancellationToken: token);
                if (token.IsCancellationRequested)
                {
                    return;
                }

                UpdatePlaneSize();
            }
        }
        
        /// <summary>
        /// Before init, only the request is stored. Repeated plays are ignored. The PlayStream
        /// signal carries Owner, so other streamers stop while this one ignores its own signal.
        /// </summary>
        public void PlayStream()
        {
            if (!_initComplete)
            {
                _initState = true;
                return;
            }

            
            Logger.Trace(this, $"Play Stream Received for {Owner.baseBlueprint.BlueprintName}:{Owner.InstanceGuid}");
            if (IsPlaying)
            {
                return;
            }
            
            Logger.Debug(this, $"Playing Stream for {Owner.baseBlueprint.BlueprintName}:{Owner.InstanceGuid}");

            IsPlaying = true;
            onPlayEvent?.Invoke();

            OnStreamStateChange?.Invoke(IVideoStreamer.StreamStates.Play);
            Signal.Send<IMapLocatable>(StreamId.MapLocatables.PlayStream, Owner);
        }

        public void SetStreamInformation(MessageStructs.NetworkVideoStreamInformation streamInformation)
        {
            // Identical info is ignored, so onStreamInformationReady fires only on change.
            if (Equals(_currentData, streamInformation))
            {
                return;
            }

            _currentData = streamInformation;

            onStreamInformationReady?.Invoke();

            Logger.Debug(this, "Got new stream info!");
        }

        /// <summary>
        /// Mirrors PlayStream: before init it records the request, repeated stops are ignored, and
        /// otherwise it fires pause events and the StopStream signal.
        /// </summary>
        public void StopStream()
        {
            if (!_initComplete)
            {
                _initState = false;
                return;
            }

            Logger.Trace(this, "Stop Stream Received");
            if (!IsPlaying)
            {
                return;
            }
            
            Logger.Debug(this, "Stopping Stream");

            IsPlaying = false;
            onPauseEvent?.Invoke();

            OnStreamStateChange?.Invoke(IVideoStreamer.StreamStates.Pause);
            Signal.Send<IMapLocatable>(StreamId.MapLocatables.StopStream, Owner);
        }

        public Action<IVideoStreamer.StreamStates> OnStreamStateChange { get; set; }

        /// <summary>
        /// Senders that are not UniversalDevice, and this streamer's own owner, are ignored.
        /// </summary>
        private void OnPlayStreamEvent(IMapLocatable streamOwner)
        {
            if (streamOwner is UniversalDevice device && device != Owner)
            {
                StopStream();
            }
        }
    }
}
