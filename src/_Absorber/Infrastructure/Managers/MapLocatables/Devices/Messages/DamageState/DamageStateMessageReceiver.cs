/*
 * Reacts to a device's networked damage state once its owner is fully built. OnFullyBuilt finds
 * the owner's event handler and the animator under its render container. ProcessMessageUpdate then
 * passes each new damage state on as a network event and sets the Die animator flag when the state
 * is Destroyed. Despawn clears both references, so updates after it do nothing.
 */
using System;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Unity.Netcode;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.DamageState
{
    public class DamageStateMessageReceiver : DeviceMessageReceiver<NetworkedDamageState, DamageStateMessageHandler>
    {
        private AbsorberEventHandler _deviceEventHandler;
        /// <summary>
        /// The hash is computed once, so each SetBool call skips the string lookup.
        /// </summary>
        private static readonly int Die = Animator.StringToHash("Die");

        private const string DyingStateName = "Dying";
        
        private Animator _animator;
        
        /// <summary>
        /// Returns false, unlike the heading and home-position receivers, which return true.
        /// </summary>
        protected override bool ServerUpdateOnly => false;
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _deviceEventHandler = null;
            _animator = null;
        }
        protected override void OnFullyBuilt()
        {
            base.OnFullyBuilt();
            if (Owner == null) return;
            _deviceEventHandler = Owner.GetComponentInChildren<AbsorberEventHandler>();
            _animator = Owner.RenderContainer.GetComponentInChildren<Animator>();
        }
        protected override void ProcessMessageUpdate(NetworkedDamageState previousValue, NetworkedDamageState newValue)
        {
            // Returning here also skips the animator step, so without an event handler Die is
            // never set.
            if (_deviceEventHandler == null) return;

            _deviceEventHandler.InvokeEvent(EventType.DamageStateChange,
                new AbsorberEventData
                {
                    Data = newValue.damageState,
                    IsNetworkEvent = true,
                    Type = EventType.DamageStateChange
                });
            
            if (_animator != null && newValue.damageState == _Absorber.Core.Devices.Messages.MessageStructs.DamageState.Destroyed)
                _animator.SetBool(Die, true);
        }
    }
}
