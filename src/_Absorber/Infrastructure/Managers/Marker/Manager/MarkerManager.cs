/*
 * Keeps two dictionaries keyed by marker ID: MarkersData holds the lasting descriptions, and
 * MarkersInScene holds the live Marker components built from them. CreateNewMarker registers the
 * data, then builds the scene object. Building instantiates the skeleton prefab under the scene
 * manager's marker container, adds the requested Marker subtype, instantiates the model into the
 * render container, assigns location authority, and sets the location through LocationMapService.
 * RegenerateMarkers rebuilds scene objects for data marked AutoRegenerate. Removal can drop only
 * the scene entry or both entries.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Marker.Manager
{
    [AbsLog]
    public class MarkerManager : AbsorberManager<MarkerManager>
    {
        /// <summary>
        /// Resources path loaded in Awake; the prefab stored there must carry a
        /// MarkerSkeletonContainer.
        /// </summary>
        private const string MarkerSkeletonContainerPath = "Prefabs/MarkerSkeleton";
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MarkerManager>());
        private MarkerSkeletonContainer _markerSkeletonPrefab;
        public Dictionary<string, Marker> MarkersInScene;
        public Dictionary<string, MarkerData> MarkersData;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // When a logger was already created, it is replaced by a fresh lazy, so a new logger
            // is fetched on next use.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<MarkerManager>);
        }

        private static ILogger Logger => _loggerLazy.Value;
        
        #region Data Creation

        public override void Awake()
        {
            base.Awake();
            var msc = Resources.Load<GameObject>(MarkerSkeletonContainerPath);
            _markerSkeletonPrefab = msc.GetComponent<MarkerSkeletonContainer>();

            MarkersInScene = new Dictionary<string, Marker>();
            MarkersData = new Dictionary<string, MarkerData>();
        }


        public void OnDestroy()
        {
            // Destroy is deferred to the end of the frame, so Marker.OnDestroy removing scene
            // entries does not disturb this loop; both dictionaries are emptied right after it.
            foreach (var marker in MarkersInScene.Keys)
                Destroy(MarkersInScene[marker]);
            MarkersInScene.Clear();
            MarkersData.Clear();
        }

        /// <summary>
        ///     Creates a new marker based on the provided marker properties and location.
        /// </summary>
        /// <param name="markerProperties">
        ///     The properties of the marker, such as its model, type, and whether it
        ///     should auto-regenerate.
        /// </param>
        /// <param name="location">The location where the marker should be placed.</param>
        /// <param name="markerID">Optional unique ID for the marker. If left empty, a new ID will be generated automatically.</param>
        public T CreateNewMarker<T>(MarkerProperties markerProperties, Core.Maps.Locations.Location location,
            string markerID = "") where T : Marker
        {
            // A model named "Crate" gives an ID of "Crate: " followed by a new GUID.
            if (string.IsNullOrEmpty(markerID))
                markerID = $"{markerProperties.MarkerModel.name}: {Guid.NewGuid()}";

            var markerData = new MarkerData(markerProperties, markerID)
                { MarkerLocation = location };
            return CreateNewMarker<T>(markerData);
        }

        /// <summary>
        ///     Creates a new marker based on the provided marker properties and location.
        /// </summary>
        /// <param name="markerData">A marker data object that contains information abouth the marker, including its ID</param>
        public T CreateNewMarker<T>(MarkerData markerData) where T : Marker
        {
            // MarkerData defines no equality operator, so this compares references. Passing the
            // same registered object again rebuilds its scene object; a different object under a
            // taken ID returns null without building.
            if (MarkersData.ContainsKey(markerData.MarkerID))
            {
                if (MarkersData[markerData.MarkerID] != markerData)
                {
                    Logger.Warning(this, "Attempted to create an existing marker " + markerData.MarkerID + "!");
                    return null;
                }
            }
            else
            {
                // Data is registered before building, so it stays in MarkersData even if the build
                // fails.
                MarkersData.Add(markerData.MarkerID, markerData);
            }

            var marker = BuildMarkerGameObjectForScene<T>(markerData);
            if (marker)
            {
                marker.gameObject.name = markerData.MarkerID;
                marker.MarkerID = markerData.MarkerID;
                // The indexer overwrites any scene entry already stored under this ID.
                MarkersInScene[markerData.MarkerID] = marker;
            }
            else
            {
                Logger.Warning(this, "Attempted to build invalid marker, ID: " + markerData.MarkerID);
            }

            return marker;
        }

        #endregion

        private void SetMarkerAuthority(MapLocatable marker, string markerID)
        {
            var renderContainer = marker.GetComponent<MarkerSkeletonContainer>().RenderContainer;
            // Home markers get client authority; every other type gets server authority.
            if (MarkersData[markerID].MarkerProperties.Type == MarkerType.Home)
                MonoBehaviourSingleton<LocationMapService>.Instance.SetLocatableAuthority(marker,
                    renderContainer.transform, LocationAuthority.AuthorityClient);
            else
                MonoBehaviourSingleton<LocationMapService>.Instance.SetLocatableAuthority(marker,
                    renderContainer.transform, LocationAuthority.AuthorityServer);
        }

        public void RegenerateMarkers()
        {
            // Uses Add on MarkersInScene, which throws if an ID already has a scene entry. Scene
            // entries must therefore be removed first, for example with ClearAllMarkersInScene.
            foreach (var markerData in MarkersData.Keys)
                if (MarkersData[markerData].MarkerProperties.AutoRegenerate)
                {
                    var marker = BuildMarkerGameObjectForScene<Marker>(MarkersData[markerData]);
                    if (marker)
                    {
                        MonoBehaviourSingleton<LocationMapService>.Instance.UpdateLocation(marker,
                            MarkersData[markerData].MarkerLocation);
                        MarkersInScene.Add(markerData, marker);
                    }
                    else
                    {
                        Logger.Warning(this, "Attempted to build invalid marker ID: " + MarkersData[markerData].MarkerID);
                    }
                }
        }

        private T BuildMarkerGameObjectForScene<T>(MarkerData markerData) where T : Marker
        {
            var skeletonContainer = InstantiateMarker<T>(markerData);
            MonoBehaviourSingleton<LocationMapService>.Instance.UpdateLocation(skeletonContainer,
                markerData.MarkerLocation);
            return skeletonContainer;
        }

        private T InstantiateMarker<T>(MarkerData markerData) where T : Marker
        {
            // With no model, nothing is instantiated and the caller receives null.
            if (markerData.MarkerProperties.MarkerModel == null)
                return null;

            var container = Instantiate(_markerSkeletonPrefab,
                MonoBehaviourSingleton<AbsorberSceneManager>.Instance.MarkerContainer.transform);
            // When the container is active, AddComponent runs Marker.Awake at once and registers
            // the marker with LocationMapService. That happens before markerData is assigned and
            // before SetMarkerAuthority replaces the initial server authority.
            var marker = container.gameObject.AddComponent<T>();
            Instantiate(markerData.MarkerProperties.MarkerModel,
                container.RenderContainer.transform);
            marker.markerData = markerData;

            SetMarkerAuthority(marker, markerData.MarkerID);
            return marker;
        }

        public MarkerData GetMarkerDataById(string markerID)
        {
            // Returns null before Awake has created the dictionaries; a null ID would make
            // TryGetValue throw.
            if (MarkersData == null)
                return null;
            return MarkersData.TryGetValue(markerID, out var data) ? data : null;
        }

        public Marker GetMarkerById(string markerID)
        {
            return MarkersInScene.TryGetValue(markerID, out var markers) ? markers : null;
        }

        public bool RemoveMarkerById(string markerID)
        {
            // The result reports only whether data existed. Any scene object is unregistered,
            // dropped from MarkersInScene and destroyed either way.
            var instance = MarkersInScene.ContainsKey(markerID) ? MarkersInScene[markerID] : null;

            var success = MarkersData.Remove(markerID);

            MonoBehaviourSingleton<LocationMapService>.Instance.UnregisterLocatable(instance);
            MarkersInScene.Remove(markerID);
            Destroy(instance?.gameObject);
            return success;
        }

        /// <summary>
        /// Drops only the scene entry and keeps the data, so RegenerateMarkers can rebuild the
        /// marker if it auto-regenerates; Marker.OnDestroy calls this.
        /// </summary>
        public void RemoveMarkerFromScene(string markerID)
        {
            MarkersInScene.Remove(markerID);
        }

        public void ClearAllMarkersInScene()
        {
            foreach (var marker in MarkersInScene.Values)
                if (marker)
                    Destroy(marker.gameObject);
            MarkersInScene.Clear();
        }
    }
}
