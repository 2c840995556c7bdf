/*
 * A toggle menu entry that makes its owning locatable the followed target of the tracked-object
 * network manager. Init stores the owner, hooks OnToggle into OnTogglePressed and subscribes to
 * the manager's follow-target updates; KillableDestroy removes that subscription. Pressing the
 * toggle first reports the new On/Off state and then registers or unregisters the owner. When the
 * manager later reports a change, the button state is recomputed from whether the owner's
 * NetworkObject is the current follow target.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.App.MapLocatables.Components.AssetMenuItem
{
    [AbsLog]
    public class TrackObjectAssetMenuItem : IAssetMenuItem, IKillableComponent
    {
        /// <summary>
        /// Starts as an empty lambda so Init can add to it and callers can invoke it without a null
        /// check.
        /// </summary>
        public Action<bool> OnTogglePressed { get; private set; } = a => { };
        public IAssetMenuItem.UpdateButtonEvent OnButtonUpdated { get; set; } = (a, b) => { };
        public string ItemName { get; private set; } = string.Empty;
        public Sprite ItemSprite { get; private set; }
        /// <summary>
        /// Always enabled: any locatable may become the follow target.
        /// </summary>
        public bool IsToggleEnabled { get; } = true;

        private UniversalMapLocatable _owner;

        private NetworkObject _ownerNetworkObject;

        private bool _toggleState;

        public void Init(string itemName, Sprite sprite, UniversalMapLocatable owner)
        {
            ItemName = itemName;
            ItemSprite = sprite;
            _owner = owner;
            // Cached because IsCurrentFollowTarget is queried with the NetworkObject, not the
            // locatable.
            _ownerNetworkObject = owner.GetComponent<NetworkObject>();
            OnTogglePressed += OnToggle;
            // Unlike KillableDestroy, this does not check for a missing manager instance, so Init
            // needs the singleton to exist already.
            var networkManager = AbsorberNetworkSingleton<TrackedObjectNetworkManager>.Instance;
            networkManager.OnFollowTargetUpdated += OnFollowTargetUpdated;
        }

        private void OnFollowTargetUpdated()
        {
            // Updates that arrive before Init, or after the owner is gone, are ignored.
            if (_owner == null)
            {
                return;
            }

            OnButtonUpdated?.Invoke(this, GetCurrentState() ? IAssetMenuItem.ButtonUpdateValueType.On : IAssetMenuItem.ButtonUpdateValueType.Off);
        }

        private void OnToggle(bool state)
        {
            // The button shows the requested state before the manager is asked;
            // OnFollowTargetUpdated later corrects it from the manager's actual target.
            OnButtonUpdated?.Invoke(this, state ? IAssetMenuItem.ButtonUpdateValueType.On : IAssetMenuItem.ButtonUpdateValueType.Off);
            if (state)
            {
                AbsorberNetworkSingleton<TrackedObjectNetworkManager>.Instance.RegisterFollowTarget(_owner);
            }
            else
            {
                AbsorberNetworkSingleton<TrackedObjectNetworkManager>.Instance.UnregisterFollowTarget(_owner);
            }
        }

        void IKillableComponent.KillableDestroy()
        {
            if (AbsorberNetworkSingleton<TrackedObjectNetworkManager>.Instance != null)
            {
                var networkManager = AbsorberNetworkSingleton<TrackedObjectNetworkManager>.Instance;
                networkManager.OnFollowTargetUpdated -= OnFollowTargetUpdated;
            }
        }

        public bool GetCurrentState()
        {
            // Reports off when there is no owner or no manager instance.
            if (_owner == null || AbsorberNetworkSingleton<TrackedObjectNetworkManager>.Instance == null)
            {
                return false;
            }

            return AbsorberNetworkSingleton<TrackedObjectNetworkManager>.Instance.IsCurrentFollowTarget(_ownerNetworkObject);
        }

    }
}
