/*
 * Keeps map location markers grouped into named layers, saved to a JSON file on the server and
 * mirrored to clients through the replicated networkMarkers list. On network spawn the server
 * reads the file; if it is missing or empty, it writes a single template layer and stops there.
 * Otherwise it waits for the active map, builds one locatable object per marker with non-empty
 * text, and adds that marker's network form to the list. Clients also wait for the map, then apply
 * each replicated marker's text to its spawned object. Disk and network marker structs convert
 * into each other, dropping or adding the layer name and owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static _Absorber.App.Components.Absorber.Model.Components.LocationMarkerComponent;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Settings.Json;
using _Absorber.Settings.Raw;
using Cysharp.Threading.Tasks;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.App.Markers.LocationMarker
{
    public partial class LocationMarkerManager : AbsorberNetworkSingleton<LocationMarkerManager>
    {
        #region Structs

        [Serializable]
        public struct DiskLocationMarker
        {
            public string name;
            public string text;
            public NetworkLocation location;

            /// <summary>
            /// Each string is truncated to fit 32 bytes, so longer names and texts reach clients
            /// shortened. The layer name exists only in the network form, and the default leaves it
            /// empty.
            /// </summary>
            public NetworkLocationMaker ToNetworkMarker(NetworkObjectReference owner, string layer = "")
            {
                return new NetworkLocationMaker
                {
                    name = ToFixed32(name),
                    text = ToFixed32(text),
                    location = location,
                    layerName = ToFixed32(layer),
                    owner = owner,
                };
            }

            private static FixedString32Bytes ToFixed32(string value)
            {
                FixedString32Bytes result = new FixedString32Bytes();
                // Null is turned into an empty string first, and CopyFromTruncated keeps what fits
                // instead of failing on long input.
                result.CopyFromTruncated(value ?? "");
                return result;
            }
        }

        public partial struct NetworkLocationMaker : INetworkSerializable, IEquatable<NetworkLocationMaker>
        {
            public FixedString32Bytes name;
            public FixedString32Bytes text;
            public FixedString32Bytes layerName;
            public NetworkLocation location;
            public NetworkObjectReference owner;

            /// <summary>
            /// The same field order is used for both reading and writing, so changing the order
            /// changes the wire format on both ends at once.
            /// </summary>
            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                serializer.SerializeValue(ref name);
                serializer.SerializeValue(ref text);
                serializer.SerializeValue(ref layerName);
                serializer.SerializeValue(ref location);
                serializer.SerializeValue(ref owner);
            }

            /// <summary>
            /// The layer name and owner reference are not carried over, so converting back to disk
            /// form loses them.
            /// </summary>
            public DiskLocationMarker ToDiskMarker()
            {
                return new DiskLocationMarker
                {
                    name = name.ConvertToString(),
                    text = text.ConvertToString(),
                    location = location
                };
            }
        }

        [Serializable]
        public struct Layer
        {
            public List<DiskLocationMarker> Markers;
        }

        #endregion

        #region Locatable Variables

        private MapLocatableFactoryBlueprint locationMarkerBlueprint;

        #endregion

        #region File Variables

        /// <summary>
        /// Appended directly to DataPath.CachedDataPath, so the leading slash acts as the path
        /// separator.
        /// </summary>
        private readonly string fileName = "/LocationsData.json";

        #endregion

        #region Public Variables

        /// <summary>
        /// Only the server adds entries, in LoadLocations; clients receive them through
        /// replication.
        /// </summary>
        public NetworkList<NetworkLocationMaker> networkMarkers;

        #endregion

        #region Private Variables

        private Dictionary<string, Layer> _layers = new Dictionary<string, Layer>();

        /// <summary>
        /// Holds one empty GameObject per layer key, named after that key, created while loading.
        /// </summary>
        private Dictionary<string, GameObject> _layerVisuals = new Dictionary<string, GameObject>();

        #endregion

        #region Properties

        public Dictionary<string, GameObject> LayerVisuals => _layerVisuals;

        #endregion

        #region Unity / Awake Methods

        public override void Awake()
        {
            base.Awake();

            // Created in Awake so that the list exists before OnNetworkSpawn subscribes to its
            // change event.
            networkMarkers = new NetworkList<NetworkLocationMaker>();
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            locationMarkerBlueprint =
                Resources.Load<MapLocatableFactoryBlueprint>("LocationMarker");

            networkMarkers.OnListChanged += NetworkMarkers_OnListChanged;


            if (IsServer)
            {
                // Only the server reads the file. The token comes from this object, so destroying
                // it cancels the wait for the map.
                LoadLocations(this.GetCancellationTokenOnDestroy()).Forget();
            }
            else
            {
                StartCoroutine(ClientLoadFirstData());
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        #endregion

        #region File Methods

        /// <summary>
        /// Seeds a layer named "testLayer" with one marker at a default location and empty text,
        /// then writes it to disk. Because the text is empty, a later load keeps it on disk but
        /// builds no object for it. Dictionary.Add throws if the key already exists, so this relies
        /// on _layers having just been reset.
        /// </summary>
        private void AddLocation()
        {
            Layer layer = new Layer();
            layer.Markers = new List<DiskLocationMarker>();
            layer.Markers.Add(new DiskLocationMarker()
            {
                name = "Template Marker",
                text = "",
                location = new NetworkLocation()
            });
            _layers.Add("testLayer", layer);
            SaveLocations();
        }

        public void SaveLocations()
        {
            if (!IsServer)
            {
                return;
            }

            JsonSerializer.SaveToJson(DataPath.CachedDataPath + fileName, _layers);
        }

        public async UniTaskVoid LoadLocations(System.Threading.CancellationToken cancelToken)
        {
            if (!IsServer)
            {
                return;
            }

            _layers =
                JsonSerializer.LoadFromJson<Dictionary<string, Layer>>(DataPath.CachedDataPath + fileName);
            // A missing, unreadable or empty file all lead here. This path saves the template and
            // returns without waiting for the map or building any objects.
            if (_layers == null || _layers.Count == 0)
            {
                _layers = new Dictionary<string, Layer>();

                AddLocation();
                return;
            }

            // Markers are placed through the map, so building waits until the active map reports
            // it is loaded.
            await UniTask.WaitUntil(() => ActiveMap.IsValidAndLoaded, PlayerLoopTiming.Update, cancelToken);

            foreach (string layerKey in _layers.Keys)
            {
                // Dictionary.Add throws on a key that is already present, so this loop expects to
                // run once per spawn.
                _layerVisuals.Add(layerKey, new GameObject(layerKey));

                foreach (DiskLocationMarker locationMarker in _layers[layerKey].Markers)
                {
                    // Markers with empty text, such as the template, stay in _layers and on disk
                    // but get no object and no network entry.
                    if (locationMarker.text.Equals(""))
                    {
                        continue;
                    }

                    Component markerComponent = MonoBehaviourSingleton<MapLocatableFactory>.Instance
                        .BuildLocatable(locationMarkerBlueprint, locationMarker.location.ToLocation(),
                            locationMarker.name);
                    markerComponent.transform.parent =
                        MonoBehaviourSingleton<AbsorberSceneManager>.Instance.MarkerContainer.transform;

                    // The built object's NetworkObject becomes the owner reference, which lets
                    // clients find that object and set its text.
                    NetworkObject networkObject = markerComponent.GetComponent<NetworkObject>();
                    NetworkLocationMaker networkMarker = locationMarker.ToNetworkMarker(networkObject, layerKey);

                    networkMarkers.Add(networkMarker);
                }
            }

            // Clears the list's pending change state after the batch of adds.
            networkMarkers.ResetDirty();
        }

        #endregion

        #region Client Side

        /// <summary>
        /// Waits one frame and then resolves the reference. If it resolves, the coroutine waits
        /// until the object is spawned and one frame more before setting the text; an unresolved
        /// reference does nothing.
        /// </summary>
        private IEnumerator UpdateMarkerTextLogic(NetworkObjectReference markerOwner, FixedString64Bytes text)
        {
            yield return null;

            if (markerOwner.TryGet(out NetworkObject networkObject))
            {
                yield return new WaitUntil(() => networkObject.IsSpawned);
                yield return null;
                LocationMarkerDataContainer iconLocationMarkerComponent =
                    networkObject.GetComponent<LocationMarkerDataContainer>();
                // Objects without a LocationMarkerDataContainer are skipped by the
                // null-conditional call.
                iconLocationMarkerComponent?.SetText(text.ConvertToString());
            }
        }

        private IEnumerator ClientLoadFirstData()
        {
            yield return new WaitUntil(() => { return ActiveMap.IsValidAndLoaded; });

            // An empty list at this point asks the server to touch the list; this pass then has no
            // markers to update.
            if (networkMarkers.Count == 0)
            {
                ForceNetworkMarkerListUpdate_ServerRpc();
            }
            foreach (var marker in networkMarkers)
            {
                StartCoroutine(UpdateMarkerTextLogic(marker.owner, marker.text));
            }
        }

        #endregion

        #region Debugging Methods / Dev Server RPCS

        /// <summary>
        /// Any client may call this. Moving the first entry to the end marks the list as changed
        /// without altering its contents, so the change is sent out again. An empty list returns
        /// without doing anything.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void ForceNetworkMarkerListUpdate_ServerRpc()
        {
            if (networkMarkers.Count == 0)
            {
                return;
            }

            var networkMarker = networkMarkers[0];
            networkMarkers.RemoveAt(0);
            networkMarkers.Add(networkMarker);
        }
        #endregion
    }
}
