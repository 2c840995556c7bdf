/*
 * Keeps a two-way map between GameObjects and uint network ids, so any instance can turn an object
 * into an id and back. Both dictionaries hold the same NetworkObject instances and are changed
 * together under _lock. Ids come from three sources: PersistentNetworkIdentity components found at
 * module start, GetNewNetworkReference on the host, and ids passed in to
 * RegisterNewNetworkReference. Every object added or removed is then passed to the transform sync
 * sub-service, after the lock is released.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Utilities.UIntUtils;
using CalriNia.Services.MultiUser.Modules;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;

namespace CalriNia.Services.MultiUser
{
    public class NetworkReferenceRegistry : MultiUserBaseModule
    {
        /// <summary>
        /// Every NetworkObject here is also stored in _gameObjectToNetObject under its GameObject,
        /// and the add and remove paths touch both maps inside one lock block.
        /// </summary>
        private readonly Dictionary<uint, NetworkObject> _idToNetObject = new Dictionary<uint, NetworkObject>();
        
        private readonly Dictionary<GameObject, NetworkObject> _gameObjectToNetObject =
            new Dictionary<GameObject, NetworkObject>();
        
        /// <summary>
        /// Guards both dictionaries. Monitor locks are reentrant, so GetFreeId can take it again
        /// while GetNewNetworkReference already holds it.
        /// </summary>
        private readonly object _lock = new object();

        [Inject]
        public NetworkReferenceRegistry(MultiUserService service) : base(service)
        {
        }

        /// <summary>
        /// Read from the service on every access, and called only after _lock has been released
        /// (see the warnings in AddMapping and UnAssign).
        /// </summary>
        private TransformSyncSubService _transformSync => Service.TransformSync;

        protected override void StartModule()
        {
            CalnoDex.DebugLog("Starting network reference registry.", this);
            // Clearing first means a restarted module starts empty, and only objects that
            // currently carry a PersistentNetworkIdentity are registered again.
            ClearRegistry();
            
            var persistentIds = GameObject.FindObjectsOfType<PersistentNetworkIdentity>();
            CalnoDex.DebugLog("Collecting and registering existing network ids in scene.", this);
            foreach (var id in persistentIds)
            {
                CalnoDex.DebugLog($"Registering {id.gameObject} with Id {id.NetworkIdentity}", this);
                // The id comes from the serialized component, so every instance that loads the
                // same scene registers the object under the same id. A second component with a
                // repeated id is rejected with a warning.
                RegisterNewNetworkReference(id.gameObject, id.NetworkIdentity);
            }
            
            base.StartModule();
        }

        protected override void StopModule()
        {
            ClearRegistry();
            base.StopModule();
        }

        private void ClearRegistry()
        {
            lock (_lock)
            {
                _gameObjectToNetObject.Clear();
                _idToNetObject.Clear();
            }
        }

        public ReadOnlyDictionary<uint, NetworkObject> GetAllRegisteredReferences()
        {
            // Returns a copy made under the lock, so callers can iterate it without holding _lock,
            // and later registry changes do not show in it.
            lock (_lock)
            {
                return new ReadOnlyDictionary<uint, NetworkObject>(new Dictionary<uint, NetworkObject>(_idToNetObject));
            }
        }

        public uint[] GetAvailableIds(int amount, HashSet<uint> existingIds)
        {
            // Each id comes from GetFreeId with existingIds as the exclusion set, and an amount of
            // 0 yields an empty array. The ids are not registered here, so they stay absent from
            // _idToNetObject until someone registers them.
            var result = new uint[amount];
            for (var i = 0; i < amount; i++)
            {
                result[i] = GetFreeId(existingIds);
            }
            
            return result;
        }

        /// <summary>
        /// Host: Generates unused id for game object
        /// (Only used by host)
        /// </summary>
        /// <param name="gameObject"></param>
        /// <returns></returns>
        public uint GetNewNetworkReference(GameObject gameObject)
        {
            NetworkObject newObj;
            lock (_lock)
            {
                // An object already in the map keeps its id, and nothing is added or sent to
                // transform sync, so calling this twice for one object returns the same value.
                if (_gameObjectToNetObject.TryGetValue(gameObject, out var refObj))
                {
                    var existingId = refObj.Id;
                    $"Assigning new reference not necessary. Object {gameObject.name} already registered with id {existingId}".DebugLogWarning(this);
                    return existingId;
                }

                CalnoDex.DebugLog($"GetReference for {gameObject}", this);
                // Ids reserved through the registry sync sub-service are excluded too, so a new id
                // cannot match one already reserved for a batch request.
                var reservedIds = Service.ReferenceRegistrySync.ReservedNetworkIdentities;
                
                Debug.Log(reservedIds != null);
                var id = GetFreeId(reservedIds);
                newObj = new NetworkObject
                {
                    Id = id,
                    GameObject = gameObject
                };
                _gameObjectToNetObject[gameObject] = newObj;
                _idToNetObject[id] = newObj;
            }
            // Transform sync learns about the object only after the lock is released, keeping the
            // ordering rule described in AddMapping.
            _transformSync.AddObject(newObj);
            return newObj.Id;
        }

        /// <summary>
        /// Registers a new network identity, using gameObject and network id received by another client
        /// </summary>
        /// <param name="inputGameObject"></param>
        /// <param name="networkId"></param>
        public void RegisterNewNetworkReference(GameObject inputGameObject, uint networkId)
        {
            var inputName = inputGameObject.name;
            NetworkObject newObj;
            lock (_lock)
            {
                // A GameObject that already has an entry is left alone. An id owned by another
                // object is never overwritten. Only when both checks pass is a NetworkObject built
                // and handed to AddMapping.
                if (_gameObjectToNetObject.ContainsKey(inputGameObject))
                {
                    $"Register game object {inputName} not necessary, is already registered with id {networkId}".DebugLogWarning(this);
                    return;
                }
                
                if (_idToNetObject.TryGetValue(networkId, out var netObj))
                {
                    var go = netObj.GameObject;
                    if (go == inputGameObject)
                    {
                        var netObject = _gameObjectToNetObject[inputGameObject];
                        $"Found object {inputName}. Was already registered with id {netObject.Id}!".DebugLogWarning(this);
                        return;
                    }
                    
                    // The new object stays unregistered, and the existing owner of the id keeps
                    // it.
                    var idInUse = $"Id {networkId} is already in use by \"{go}\"! ";
                    var noReg = "Can not register new network reference for \"" + inputName + "\"";
                    var message = idInUse + noReg;
                    message.DebugLogWarning(this);
                    return;
                }
                
                newObj = new NetworkObject()
                {
                    Id = networkId,
                    GameObject = inputGameObject
                };
            }
            AddMapping(newObj);
        }

        private void AddMapping(NetworkObject netObject)
        {
            // !!!WARNING!!!: DO NOT move transform sync method call into lock 
            // or you will risk deadlock, because of different thread order (prone to creating deadlock if both are locked)
            lock (_lock)
            {
                var go = netObject.GameObject;
                var id = netObject.Id;
                _gameObjectToNetObject[go] = netObject;
                _idToNetObject[id] = netObject;
            }
            
            _transformSync.AddObject(netObject);
        }

        public void RegisterNewNetworkIds(SharedNetworkIdInfo requestInfo)
        {
            var gameObjects = requestInfo.SharedObjects;
            var networkIds = requestInfo.NetworkIds;
            RegisterNewNetworkIds(gameObjects, networkIds);
        }

        public void RegisterNewNetworkIds(IReadOnlyList<GameObject> gameObjects, IReadOnlyList<uint> networkIds)
        {
            // A length mismatch registers nothing at all, even for the pairs that would line up.
            if (gameObjects.Count != networkIds.Count)
            {
                Service.DebugLogError("Length of objects and Ids do not match!");
                return;
            }
            CalnoDex.DebugLog("Registering new ids (248)", this);
            // Pairs are matched by position, and each is registered on its own, so a pair rejected
            // as a duplicate does not stop the rest.
            for (var i = 0; i < gameObjects.Count; i++)
            {
                
                RegisterNewNetworkReference(gameObjects[i], networkIds[i]);
            }
        }

        public bool TryGetGameObject(uint id, out GameObject gameObject)
        {
            gameObject = null;
            
            lock (_lock)
            {
                if (_idToNetObject.TryGetValue(id, out var netObj))
                {
                    // Unity's bool conversion on an Object is false for destroyed objects. A
                    // destroyed entry still in the map therefore reports false with a warning
                    // instead of returning a dead reference, and the entry is not removed here.
                    if (netObj.GameObject)
                    {
                        gameObject = netObj.GameObject;
                        return true;
                    }
                    var msg = $"GameObject with id {id} has been destroyed!";
                    Service.DebugLogWarning(msg);
                    return false;
                }

                return false;
            }
        }

        public bool TryGetId(GameObject gameObject, out uint id)
        {
            // A miss leaves id at 0, a value GetFreeId never hands out.
            id = 0;
            
            lock (_lock)
            {
                if (_gameObjectToNetObject.TryGetValue(gameObject, out var refObj))
                {
                    id = refObj.Id;
                    return true;
                }

                id = 0;
                return false;
            }
        }

        public void RemoveGameObject(GameObject gameObject)
        {
            NetworkObject netObj;
            lock (_lock)
            {
                // When the object has no game-object entry, any id entries still pointing at it
                // are dropped, copying the values with ToList first because a Dictionary cannot be
                // changed while it is enumerated. Transform sync is not told in this branch.
                if (!_gameObjectToNetObject.TryGetValue(gameObject, out netObj))
                {
                    var objectName = gameObject.name;
                    var message = "Object \"" + objectName + "\" is not registered, can not remove it!";
                    Service.DebugLogWarning(message);

                    foreach (var obj in _idToNetObject.Values.ToList())
                    {
                        if (obj.GameObject != gameObject)
                        {
                            continue;
                        }
                        _idToNetObject.Remove(obj.Id);
                    }
                    return;
                }
                
            }
            UnAssign(netObj);
        }

        /// <summary>
        /// Removes an array of ids from registry (usually used to unassign network ids after host leaves room)
        /// </summary>
        /// <param name="ids"></param>
        public void RemoveFromRegistry(uint[] ids)
        {
            foreach (var id in ids)
            {
                RemoveFromRegistry(id);
            }
        }

        private void RemoveFromRegistry(uint id)
        {
            NetworkObject netObj;
            lock (_lock)
            {
                // Without an id entry, game-object entries that still carry this id are removed
                // instead. Entries whose GameObject compares equal to null, which in Unity
                // includes destroyed objects, are skipped and stay in the map.
                if (!_idToNetObject.TryGetValue(id, out netObj))
                {
                    foreach (var obj in _gameObjectToNetObject.Values.ToList())
                    {
                        if (obj.Id != id)
                        {
                            continue;
                        }

                        if (obj.GameObject == null)
                        {
                            continue;
                        }

                        _gameObjectToNetObject.Remove(obj.GameObject);
                    }
                    return;
                }
                
            }
            UnAssign(netObj);
        }

        private void UnAssign(NetworkObject netObj)
        {
            // !!!WARNING!!!: DO NOT move transform sync method call into lock 
            // or you will risk deadlock, because of different thread order (prone to creating deadlock if both are locked)
            lock (_lock)
            {
                var id = netObj.Id;
                var go = netObj.GameObject;
                
                if (_idToNetObject.ContainsKey(id))
                {
                    _idToNetObject.Remove(id);
                }
    
                if (_gameObjectToNetObject.ContainsKey(go))
                {
                    _gameObjectToNetObject.Remove(go);
                }
            }
            _transformSync.RemoveObject(netObj);
        }
        
        private uint GetFreeId(HashSet<uint> reservedIds)
        {
            uint id;
            
            lock (_lock)
            {
                
                // Draws random values until one is non-zero, not registered and not in
                // reservedIds, so reservedIds must not be null. The loop runs under the lock, so
                // _idToNetObject does not change while it is checked.
                do
                {
                    id = UIntExtensions.GetRandomUInt();
                } while (id == 0 || _idToNetObject.ContainsKey(id) || reservedIds.Contains(id));
            }
            
            return id;
        }
    }
}
