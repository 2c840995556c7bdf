/*
 * Caps how many viewshed tools exist across the session, and spawns or despawns them on the server
 * for map locatables. RegisterViewshedTool and RemoveViewshedTool send the locatable's
 * NetworkObject to server RPCs. The server checks the budget, spawns the prefab, records it and
 * hooks the locatable's kill event. Two replicated values, a usage count and an owner list, let
 * every peer check capacity and ownership, and changes to either raise OnViewshedCountUpdated.
 * Every removal, whether explicit or through a kill, goes through one shared teardown that undoes
 * all of this.
 */
#define ZLOGGER_UNITY_ADAPTER
#define UNITY_ASSERTIONS

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

using _Absorber.Core.AbsorberApp;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Unity.Netcode;
using UnityEngine;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using UnityEngine.SceneManagement;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine.Scripting;

namespace _Absorber.Infrastructure.Managers.Network.Render
{
    #line hidden
    [AbsLog("")]
    public class ViewshedNetworkManager : AbsorberNetworkSingleton<ViewshedNetworkManager>
    {
        [SerializeField] private NetworkObject viewshedPrefab;

        /// <summary>
        /// The budget is counted in units of 5 per viewshed, so 10 allows two at once. Starting
        /// from 0 and then 5, both requests pass, while a third would reach 15 and is refused.
        /// </summary>
        private const int MaxViewsheds = 10;
        
        private readonly NetworkVariable<int> _currentViewsheds = new NetworkVariable<int>();
        
        private readonly NetworkList<NetworkObjectReference>
            _activeViewshedOwners = new NetworkList<NetworkObjectReference>();

        private bool ValidatePrefab(NetworkObject obj) => obj.TryGetComponent<IViewshedTool>(out _);

        /// <summary>
        /// Written and read only inside server RPCs and the kill handler, so it stays empty on pure
        /// clients. Its keys match the owners held in _activeViewshedOwners.
        /// </summary>
        private readonly Dictionary<UniversalMapLocatable, NetworkObject> _viewshedObjectsServerOnly =
            new Dictionary<UniversalMapLocatable, NetworkObject>();

        //Map the handlers so we can unregister the viewshed from a locatable
        //even if someone is able to self deregister before the server can
        private readonly Dictionary<IKillable, IKillable.KillHandler> _delegateLookup =
            new Dictionary<IKillable, IKillable.KillHandler>();

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<ViewshedNetworkManager>());

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // The static logger would otherwise survive into the next play session when domain
            // reload is off, so it is replaced with a fresh lazy one.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<ViewshedNetworkManager>());
        }

        /// Executed whenever the count of viewsheds changes
        public Action OnViewshedCountUpdated { get; set; }

        /// Subscribes to the viewshed count and owner list.
        /// We use this so clients know if they're able to create a viewshed or not
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            _currentViewsheds.OnValueChanged += OnViewshedCountChanged;
            _activeViewshedOwners.OnListChanged += ActiveViewshedOwnersOnOnListChanged;
        }
        
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            // Assigning null drops every subscriber to the count, not only this class's handler.
            // The server dictionaries are cleared because their instances and handlers belong to
            // the session that ended.
            _currentViewsheds.OnValueChanged = null;
            _activeViewshedOwners.OnListChanged -= ActiveViewshedOwnersOnOnListChanged;
            _delegateLookup.Clear();
            _viewshedObjectsServerOnly.Clear();
        }

        /// Flags if a Locatable has an Active Viewshed
        public bool HasActiveViewshed(UniversalMapLocatable locatable)
        {
            if (!locatable.TryGetComponent<NetworkObject>(out var obj)) return false;
            return HasActiveViewshed(obj);
        }
        
        /// Can we add a viewshed right now?
        public bool CanAddViewshed() => _currentViewsheds.Value + 5 <= MaxViewsheds;

        /// Flags if a NetworkObject has an Active Viewshed
        public bool HasActiveViewshed(NetworkObject obj)
        {
            // Checked first because the list comparison converts obj to a NetworkObjectReference,
            // which needs a spawned object.
            if (!obj.IsSpawned) return false;
            return _activeViewshedOwners.Contains(obj);
        }

        /// Registers a viewshed tool to the current map locatable.
        /// If you've built a viewshed tool, this is what you need
        public void RegisterViewshedTool(UniversalMapLocatable owner)
        {
            if (!owner.TryGetComponent<NetworkObject>(out var obj)) return;
            RegisterViewshedTool_Rpc(obj);
        }

        /// Removes a viewshed tool from a given map locatable
        public void RemoveViewshedTool(UniversalMapLocatable owner)
        {
            if (!owner.TryGetComponent<NetworkObject>(out var obj)) return;
            // Uses the replicated owner list so a client can reject the call locally before
            // sending an RPC. The server still checks its own dictionary.
            if (!_activeViewshedOwners.Contains(obj))
            {
                Logger.Debug(this, "Attempted to remove a viewshed tool from an unregistered maplocatable");
                return;
            }
            
            UnregisterViewshedTool_Rpc(obj);
        }


        /// <summary>
        /// Any client may call this. With DeferLocal, a host calling it runs the body on a later
        /// frame rather than inline.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void RegisterViewshedTool_Rpc(NetworkObjectReference owner)
        {
            if (!owner.TryGet(out var obj, null) || !obj.TryGetComponent<UniversalMapLocatable>(out var locatable))
            {
                Logger.Error(this, "Got an invalid network object as reference for loading the viewshed!");
                return;
            }

            // Rechecked on the server because a client's copy of the count can be stale, and two
            // clients could both pass CanAddViewshed before either request arrives.
            if (_currentViewsheds.Value + 5 > MaxViewsheds)
            {
                Logger.Debug(this, "Attempted to add more viewsheds than the limit. Ignoring request!");
                return;
            }

            if (_viewshedObjectsServerOnly.ContainsKey(locatable))
            {
                Logger.Error(this, "Attempted to add the same viewshed tool twice!");
                return;
            }

            // The owner is listed before the instance spawns and before the count rises, so peers
            // see the list change first and then the count. Each change fires
            // OnViewshedCountUpdated, so one registration raises it twice on every peer.
            _activeViewshedOwners.Add(owner);
            var viewshed = Instantiate(viewshedPrefab);
            var tool = viewshed.GetComponent<IViewshedTool>();

            if (viewshed.TryGetComponent<NetworkObject>(out var spawnable))
                spawnable.Spawn();

            tool.Init(locatable, 1500, 1);
            _viewshedObjectsServerOnly[locatable] = viewshed;
            // Keeps the handler so teardown can unsubscribe it. An entry here also marks a
            // locatable that is still subscribed to OnKill.
            var handler = new IKillable.KillHandler(LocatableOnOnKill);
            _delegateLookup[locatable] = handler;
            locatable.OnKill += handler;

            //We use 5 per viewshed because it was the sweet sweet spot between visual performance and GPU overhead
            _currentViewsheds.Value += 5;
        }

        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void UnregisterViewshedTool_Rpc(NetworkObjectReference owner)
        {
            if (!owner.TryGet(out var obj, null) || !obj.TryGetComponent<UniversalMapLocatable>(out var locatable))
            {
                Logger.Error(this, "Got an invalid network object as reference for loading the viewshed!");
                return;
            }

            if (!_viewshedObjectsServerOnly.ContainsKey(locatable))
            {
                Logger.Debug(this, "A non owner attempted to unregister a viewshed");
                return;
            }
            
            UnregisterViewshedTool_NetLogic(owner, locatable);
        }

        private void OnViewshedCountChanged(int previous, int newValue)
        {
            OnViewshedCountUpdated?.Invoke();
        }

        private void ActiveViewshedOwnersOnOnListChanged(NetworkListEvent<NetworkObjectReference> changeEvent)
        {
            OnViewshedCountUpdated?.Invoke();
        }

        //Called server side when an owner was killed
        private void LocatableOnOnKill(IKillable owner)
        {
            //sanity check
            if (owner is not UniversalMapLocatable locObj)
            {
                Logger.Error(this, $"Somehow, a non map locatable {owner.GetType()} owns a viewshed!");
                return;
            }

            if (!locObj.TryGetComponent<NetworkObject>(out var obj))
            {
                Logger.Error(this, "A not network object built a viewshed!");
                return;
            }

            //the unregister will take care of removing the event observer so we don't need to here
            UnregisterViewshedTool_NetLogic(obj, locObj);
        }

        //Shared server side unregister logic
        private void UnregisterViewshedTool_NetLogic(NetworkObject owner, UniversalMapLocatable locatable)
        {
            // Indexing throws when the locatable is absent. Both callers only reach here for
            // registered locatables: the RPC through its ContainsKey check, and the kill handler
            // because it is unsubscribed below on removal.
            var viewshedInstance = _viewshedObjectsServerOnly[locatable];
            // Despawning removes the instance on all clients. The check skips an instance that was
            // never spawned or is already gone.
            if (viewshedInstance.IsSpawned) viewshedInstance.Despawn();

            _activeViewshedOwners.Remove(owner);
            _viewshedObjectsServerOnly.Remove(locatable);
            if (_delegateLookup.TryGetValue(locatable, out var handle))
            {
                _delegateLookup.Remove(locatable);
                locatable.OnKill -= handle;
            }

            // Returns the same 5 units taken at registration, for example 10 back to 5, which
            // reopens a slot for CanAddViewshed on every peer.
            _currentViewsheds.Value -= 5;
        }
    }
}
