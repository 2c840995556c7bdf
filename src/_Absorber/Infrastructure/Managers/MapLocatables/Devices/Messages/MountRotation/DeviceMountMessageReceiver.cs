/*
 * Keeps a device's mount container following its chaser target and turns the mount by networked
 * rotation updates. OnFullyBuilt reuses or adds a MatchPosition on the mount container, points it
 * at the owner's chaser target, and looks for a GimbaledCamera under the mount.
 * ProcessMessageUpdate hands each rotation to that gimbal if one was found, and otherwise sets the
 * mount's local rotation directly. Despawn clears both references, so updates after it change
 * nothing.
 */
using System;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Unity.Netcode;
using UnityEngine;
using ZLinq;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.MountRotation
{
    [AbsLog(LogCategory.Devices)]
    public class DeviceMountMessageReceiver : DeviceMessageReceiver<NetworkedQuaternion, DeviceMountMessageHandler>
    {
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<DeviceMountMessageReceiver>);
        private static ILogger Logger => _loggerLazy.Value;
        
        private GameObject _mount;
        private GimbaledCamera _mountGimbal;
        private bool _useGimbal;

        /// <summary>
        /// Recreates the logger at play start when a cached one survived from an earlier session.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(ZLog.GetLogger<DeviceMountMessageReceiver>);
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _mount = null;
            _mountGimbal = null;
        }
        protected override void OnFullyBuilt()
        {
            base.OnFullyBuilt();
            if (Owner == null)
            {
                Logger.ZLogError($"Owner is null, will abort device mount");
                return;
            }
            
            _mount = Owner.MountContainer;
            // An existing MatchPosition keeps its match type; only a newly added one is set to
            // TransformToTarget.
            if (!_mount.TryGetComponent<MatchPosition>(out var matchPosition))
            {
                matchPosition = _mount.AddComponent<MatchPosition>();
                matchPosition.MatchType = MatchLogic.TransformToTarget;
            }
            
            matchPosition.SetTarget(Owner.ChaserTarget.transform);
            // The gimbal is looked up only here, so one added later is not picked up.
            _useGimbal = (_mountGimbal = Owner.MountContainer.GetComponentInChildren<GimbaledCamera>()) != null;
        }
        protected override void ProcessMessageUpdate(NetworkedQuaternion previousValue, NetworkedQuaternion newValue)
        {
            var targetRotation = newValue.rotation;
            // The reference check stops a gimbal cleared at despawn from being called, since
            // _useGimbal itself is not reset.
            if (_useGimbal && _mountGimbal != null)
                _mountGimbal.SetGimbal(targetRotation);
            else if (_mount != null)
                _mount.transform.localRotation = targetRotation;
        }
    }
}
