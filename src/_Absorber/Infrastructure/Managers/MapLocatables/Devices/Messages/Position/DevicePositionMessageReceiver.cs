/*
 * Feeds positions processed on the server to LocationMapService for the owning device. On the
 * server it also waits for the first real location, then tells every peer to restart the device's
 * chasing. The restart turns chasing off, waits ten frames and turns it back on unless the
 * blueprint disables it. _initLocSet links the two paths and is cleared on despawn, so the next
 * spawn waits again.
 */
using System;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Position
{
    public class DevicePositionMessageReceiver : DeviceMessageReceiver<NetworkLocation, DevicePositionMessageHandler>
    {
        private bool _initLocSet;
        /// <summary>
        /// Never assigned, so it holds default(NetworkLocation), the same value
        /// DevicePositionMessageHandler returns for a message of the wrong type.
        /// </summary>
        private static readonly NetworkLocation DefaultLocation;

        protected override bool ServerUpdateOnly => true;

        protected override void OnFullyBuilt()
        {
            base.OnFullyBuilt();
            if (IsServer)
            {
                AwaitFirstLocation().Forget();
            }
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _initLocSet = false;
        }

        private async UniTaskVoid AwaitFirstLocation()
        {
            // Every wait uses despawnCancellationToken, so a despawn ends the wait.
            await UniTask.WaitUntil(() => _initLocSet, PlayerLoopTiming.Update, despawnCancellationToken);
            await UniTask.NextFrame(despawnCancellationToken);
            if (despawnCancellationToken.IsCancellationRequested)
            {
                return;
            }

            ForceSyncOnFirstUpdate_Rpc();
        }

        /// <summary>
        /// Processes a new network position update from the server.
        /// Passes the value on to the location map service.
        /// </summary>
        /// <param name="previousValue">Last frame position</param>
        /// <param name="newValue">New broadcast position</param>
        protected override void ProcessMessageUpdate(NetworkLocation previousValue, NetworkLocation newValue)
        {
            if (Owner == null) //delayed url opened crash fix
            {
                return;
            }

            // Default values are skipped, so they neither move the device nor count as the first
            // location.
            if (newValue.Equals(DefaultLocation))
            {
                return;
            }
            _initLocSet = true;
            LocationMapService.Instance.UpdateLocation(Owner, newValue);
        }

        /// <summary>
        /// DeferLocal defers the sender's own invocation to the next frame instead of running it
        /// immediately.
        /// </summary>
        [Rpc(SendTo.Everyone, DeferLocal = true)]
        private void ForceSyncOnFirstUpdate_Rpc()
        {
            ForceSyncOnFirstUpdateAsync().Forget();
        }

        private async UniTaskVoid ForceSyncOnFirstUpdateAsync()
        {
            // A device with no owner, or with no ChaserController on its chaser container, is left
            // alone.
            if (Owner == null || !Owner.ChaserContainer.TryGetComponent(out ChaserController controller))
            {
                return;
            }

            controller.SetChasing(false);

            await UniTask.DelayFrame(10, PlayerLoopTiming.Update, despawnCancellationToken);

            // Unity's null check here also catches a controller destroyed during the ten-frame
            // wait.
            if (controller == null || Owner.baseBlueprint == null)
            {
                return;
            }
            //force sync in chasing. Avoid set chasing disabled by already existing chasing

            controller.SetChasing(!Owner.baseBlueprint.disableChasing);
        }
    }
}
