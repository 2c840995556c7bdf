/*
 * Moves the scene transform that acts as the origin of the alignment space, and tracks which
 * alignment space this device is in as a hash plus a network origin pose. Init gives the device a
 * default hash derived from its unique identifier when none is set. It then waits for the scene to
 * load before locating the origin transform. Until that happens CanAlign is false and AlignWorld
 * only logs a warning. Every change to the hash or origin raises OnAlignmentSpaceDataUpdated so
 * that network listeners can republish it.
 */
using System;
using UnityEngine;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Session;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Utility.MathUtils;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine.Serialization;
using _Absorber.Core.Managers.Scene;
using Cysharp.Threading.Tasks;
using System.Threading;

namespace _Absorber.Infrastructure.Managers.AlignmentAdjustment
{

    [AbsLog]
    public class AlignmentAdjustmentManager :
        AbsorberManager<AlignmentAdjustmentManager>,
        ISessionComponent
    {
        [FormerlySerializedAs("roomOrigin")]
        [FormerlySerializedAs("worldOrigin")]
        [SerializeField] Transform alighmentSpaceOrigin = null;

        /// <summary>
        /// Raised by SetAlignmentSpaceData and SetAlignmentSpaceHash; subscribers read
        /// AlignmentSpaceHash and alignmentSpaceOrigin back from this manager.
        /// </summary>
        public Action OnAlignmentSpaceDataUpdated;

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<AlignmentAdjustmentManager>);
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Static fields survive between play sessions when domain reload is off, so a logger
            // created earlier is replaced with a fresh lazy one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<AlignmentAdjustmentManager>);
            }
        }

        public bool CanAlign => alighmentSpaceOrigin != null;
        public bool IsManual { get; private set; }
        public uint AlignmentSpaceHash { get; private set; }
        /// <summary>
        /// Network pose of the alignment space, separate from the alighmentSpaceOrigin Transform
        /// field that AlignWorld moves.
        /// </summary>
        public NetAlignmentSpaceOrigin alignmentSpaceOrigin { get; private set; }

        public void AlignWorld(Vector3 origin, Quaternion rotation, bool yRotationOnly = true)
        {
            if (!CanAlign)
            {
                Logger.Warning(this, $"Attempted to align before scene is setup!");
                return;
            }

            alighmentSpaceOrigin.position = origin;
            // Keeps only yaw, so Euler (10, 90, 5) becomes (0, 90, 0) and the origin stays level.
            if (yRotationOnly) rotation = Quaternion.Euler(Vector3.up * rotation.eulerAngles.y);
            alighmentSpaceOrigin.rotation = rotation;
        }

        public void AlignWorld(Transform targetTransform, bool yRotationOnly = true)
        {
            var origin = targetTransform.position;
            var rotation = targetTransform.rotation;

            AlignWorld(origin, rotation, yRotationOnly);
        }

        public void AlignWorld(Vector3 origin, Vector3 forward, Vector3 right, bool yRotationOnly = true)
        {
            // The arguments are points, so forward and right become directions from origin, and
            // their cross product is the up axis. With origin (0,0,0), forward (0,0,1) and right
            // (1,0,0), up is (0,1,0) and the rotation is identity.
            var localY = forward - origin;
            var localX = right - origin;
            var localZ = Vector3.Cross(localY, localX);
            var rotation = Quaternion.LookRotation(localY, localZ);

            AlignWorld(origin, rotation, yRotationOnly);

        }

        public void CleanUp()
        {
            alighmentSpaceOrigin = null;
            // Resetting to 0 makes the next Init derive the device default hash again.
            AlignmentSpaceHash = 0;
        }

        public void Init()
        {
            if (AlignmentSpaceHash == 0)
            {
                var alignmentSpaceHash = ConversionHelper.GetDeterministicHash(SystemInfo.deviceUniqueIdentifier);
                SetAlignmentSpaceData(alignmentSpaceHash, NetAlignmentSpaceOrigin.Identity);
                Logger.Debug(this, $"Setting AlignmentSpace to system default: {alignmentSpaceHash}");
            }
            // The wait is cancelled if this component is destroyed.
            BeginInit(this.GetCancellationTokenOnDestroy()).Forget();
        }

        public void SetAlignmentSpaceData(uint alignmentSpaceHash, NetAlignmentSpaceOrigin origin)
        {
            Logger.Debug(this, $"Setting AlignmentSpace data to {alignmentSpaceHash} with origin {origin}");
            AlignmentSpaceHash = alignmentSpaceHash;
            alignmentSpaceOrigin = origin;
            OnAlignmentSpaceDataUpdated?.Invoke();
        }

        public void SetAlignmentSpaceHash(uint alignmentSpaceHash)
        {
            AlignmentSpaceHash = alignmentSpaceHash;
            OnAlignmentSpaceDataUpdated?.Invoke();
        }

        private async UniTaskVoid BeginInit(CancellationToken cancelToken)
        {
            alighmentSpaceOrigin = null;
            await UniTask.WaitUntil(() => SceneState.IsSceneLoaded, cancellationToken: cancelToken);
            // The origin is the parent of the scene's alignment space container, so moving it
            // moves the container with it.
            alighmentSpaceOrigin = AbsorberSceneManager.Instance.AlignmentSpaceContainer.transform.parent;
        }
    }
}
