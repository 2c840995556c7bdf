/*
 * Turns the map's traffic overlay on and off to follow the render layer named "OSM", and points
 * the map's traffic provider at a road WMS query on the configured GeoServer. Start clears the
 * custom tile provider, subscribes to layer changes and applies the current OSM status at once.
 * OnDestroy removes the subscription.
 */
using System;
using System.Text.RegularExpressions;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Network.Render;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLog = _Absorber.Core.Extensions.Logging.ZLog;

namespace _Absorber.App.Map.OnlineMaps.Utility
{
    [AbsLog]
    public class OnlineMapsLayerController : MonoBehaviour
    {
        [SerializeField] private global::OnlineMaps           map;
        private                  OnlineMapsElevationManagerBase _elevationManager;

        private string  _backupTilesetUrl = "";

        
        private static readonly Lazy<Regex> UrlRegex = new(() => new Regex(@"(.*)((?::))((?:[0-9]+))$"));
        /// <summary>
        /// The {bbox} placeholder is not filled in here; it is passed on as part of the provider
        /// URL.
        /// </summary>
        private const string OsmQuery = "geoserver/osm/wms?request=GetMap&service=WMS&version=1.1.1&layers=roads&srs=EPSG:4326&transparent=true&width=256&height=256&bbox={bbox}&format=image/png";
        private static readonly Uri OsmQueryUri = new(OsmQuery, UriKind.Relative);

        public void Start()
        {
            map.customProviderURL = _backupTilesetUrl = string.Empty;
            
            AbsorberNetworkSingleton<RenderLayerManager>.Instance.LayerChanged += OnRenderLayerToggle;

            const string OsmLayerName = "OSM";
            // Applies the current state immediately, since the event only reports later changes; a
            // layer the manager does not know counts as off.
            if (AbsorberNetworkSingleton<RenderLayerManager>.Instance.ContainsLayer(OsmLayerName))
                OnRenderLayerToggle((OsmLayerName, AbsorberNetworkSingleton<RenderLayerManager>.Instance.GetLayerStatus(OsmLayerName)));
            else
                OnRenderLayerToggle((OsmLayerName, false));
            
            
            // Without a configured GeoServer base, the traffic provider URL is left unset.
            if (_Absorber.Settings.Raw.DataPath.GeoServerPathUri == null) return;
            // Resolved by Uri rules, so the relative query is placed after the base path's last
            // slash, and any segment after that slash is replaced.
            Uri geoServerUrl = new(_Absorber.Settings.Raw.DataPath.GeoServerPathUri, OsmQueryUri);
            map.customTrafficProviderURL = geoServerUrl.AbsoluteUri;
        }

        private void OnDestroy()
        {
            // The manager may already be destroyed during teardown.
            var layerManager = AbsorberNetworkSingleton<RenderLayerManager>.Instance;
            if (layerManager != null)
                layerManager.LayerChanged -= OnRenderLayerToggle;
        }

        #region EVENTS

        private void OnRenderLayerToggle((string layerName, bool state) tuple)
        {
            // Changes to other layers are ignored.
            if (tuple.layerName != "OSM") return;
            map.traffic = tuple.state;
        }

        #endregion

        #region LOGGER

        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<OnlineMapsLayerController>);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<OnlineMapsLayerController>);
        }

        #endregion
    }
}
