/*
 * Turns weapon-fired updates into a fire animation on every client. Updates are handled on the
 * server only. Each changed value, whatever its contents, makes the server send a client RPC that
 * sets the animator's "Action" integer to the Fire action. The animator is looked up from the
 * owner's render container once the device is fully built and is cleared on despawn. The RPC
 * checks for null, so calls before build or after despawn do nothing.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Absorber.Protocol;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Weapon
{
    public class WeaponFiredMessageReceiver : DeviceMessageReceiver<NetworkedWeaponFired, WeaponFiredMessageHandler>
    {
        /// <summary>
        /// Hashed once, so each RPC sets the parameter by integer id rather than by string.
        /// </summary>
        private static readonly int Action = Animator.StringToHash("Action");
        private Animator _animator;
        protected override bool ServerUpdateOnly { get; } = true;

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _animator = null;
        }

        protected override void OnFullyBuilt()
        {
            base.OnFullyBuilt();
            if (Owner == null) return;
            _animator = Owner.RenderContainer.GetComponentInChildren<Animator>();
        }

        protected override void ProcessMessageUpdate(NetworkedWeaponFired previousValue, NetworkedWeaponFired newValue)
        {
            // Only the server forwards the event, so each update yields one RPC rather than one
            // per peer.
            if (!IsServer) return;

            AnimationEvent_ClientRpc((int)WeaponFiredAction.Fire);
        }

        [ClientRpc]
        void AnimationEvent_ClientRpc(int actionIndex)
        {
            if (_animator != null) _animator.SetInteger(Action, actionIndex);
        }
    }
}
