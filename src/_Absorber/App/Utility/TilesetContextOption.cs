/*
 * Defines context-menu entries for a tileset. Each entry receives the tile's network status
 * through SetContext before its properties are read or it is activated. Two entries are inactive
 * labels that show the tileset's name and date. The others adjust the tile, move the map to it, or
 * show or hide it. Lookups and toggles go through the TilesetNetworkManager singleton, and
 * navigation sends a smooth map-move RPC.
 */
using System;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.MapSDK;
using _Absorber.Infrastructure.UI.ContextMenu;
using Doozy.Runtime.Signals;
using UnityEngine;

namespace _Absorber.App.Utility {
    /// <summary>
    /// Base for the tileset entries: it stores the context in _context and is active and valid by
    /// default.
    /// </summary>
    public abstract class TilesetContextOption : ContextMenuOption<TilesetNetworkManager.NetcodeTileStatus> {
        public override bool IsActive => true;
        public override bool IsValid => true;

        public override void SetContext(TilesetNetworkManager.NetcodeTileStatus context) {
            _context = context;
        }
    }

    [Serializable,JetBrains.Annotations.UsedImplicitly]
    public class SeeTilesetNameContextOption : TilesetContextOption {
        private bool _hasData = false;
        private string _tilesetName = "";

        public override string Text => _tilesetName;
        public override bool IsActive => false;
        public override bool IsValid => _hasData;

        public override void SetContext(TilesetNetworkManager.NetcodeTileStatus context) {
            base.SetContext(context);
            // Uses the name from the pin metadata when a networked tileset behaviour is found for
            // the tile name. Otherwise it falls back to the raw tile name, so this entry is valid
            // once any context is set.
            if (AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.TryGetNetworkTilesetBehaviourByName(_context.tileName.Value, out var pin)) {
                _hasData = true;
                _tilesetName = pin.PinMetadata.tilesetName;
            }
            else {
                _tilesetName = context.tileName.ToString();
                _hasData = true;
            }
        }

        protected override void ActivateOptionInternal(bool state) {
            
        }
    }

    [Serializable,JetBrains.Annotations.UsedImplicitly]
    public class SeeTilesetDateContextOption : TilesetContextOption {
        bool _hasData = false;
        string _tilesetDate = "";
        public override string Text => _tilesetDate;
        public override bool IsActive => false;
        public override bool IsValid => _hasData;

        public override void SetContext(TilesetNetworkManager.NetcodeTileStatus context) {
            base.SetContext(context);
            // A tile without a date makes this entry invalid. _tilesetDate is left as it was.
            if (context.tileDate.HasDate()) {
                _hasData = true;
                _tilesetDate = "Date: " + ((DateTime)context.tileDate).ToShortDateString();
            }
            else {
                _hasData = false;
            }
        }

        protected override void ActivateOptionInternal(bool state) {
        }
    }

    [Serializable,JetBrains.Annotations.UsedImplicitly]
    public class AdjustTilesetContextOption : TilesetContextOption {
        /// <summary>
        /// Only active while the tile is shown.
        /// </summary>
        public override bool IsActive => _context.isVisible == TilesetPinManager.TileLoadStatus.Shown;

        protected override void ActivateOptionInternal(bool state) {
            // Sends the tile name on the OnAdjustTileset stream, only on activation.
            if (state)
                Signal.Send<string>(StreamId.DataStream.OnAdjustTileset, _context.tileName.Value, "");
        }
    }

    [Serializable,JetBrains.Annotations.UsedImplicitly]
    public class NavigateToTilesetContextOption : TilesetContextOption {
        protected override void ActivateOptionInternal(bool state) {
            if (!state) return;
            // Zoom is the current map zoom, but never below 12. For example, a current zoom of 9
            // becomes 12, and 15 stays 15.
            var minZoom = Mathf.Max(12f,ActiveMap.Current.GetZoomLevel());
            if (AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.TryGetNetworkTilesetBehaviourByName(_context.tileName.Value, out var pin)) {
                var metadata = pin.PinMetadata;
                
                // When both bounds are set, the centre is the average of the latitude and
                // longitude bounds, treated as radians and converted to degrees. Otherwise the
                // metadata's stored position in degrees is used.
                var center_lat = !metadata.Latitude_bounds.IsDefault() && !metadata.Longitude_bounds.IsDefault() 
                    ? metadata.Latitude_bounds.Average() * Mathf.Rad2Deg : metadata.LatLonAlt.LatitudeInDegrees;
                var center_lon = !metadata.Latitude_bounds.IsDefault() && !metadata.Longitude_bounds.IsDefault() 
                    ? metadata.Longitude_bounds.Average()*Mathf.Rad2Deg : metadata.LatLonAlt.LongitudeInDegrees;
                
                ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(center_lat, center_lon, minZoom, cancelTrack: true, 
                    1f, -1);
                return;
            }

            // Without a tileset behaviour, falls back to a stored network location for the tile.
            // If neither exists, the map does not move.
            if (AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.TryGetNetworkTilesetLocationByName(_context.tileName.Value, out var location) && location != null) {
                var _tile = (NetworkLocation)location;
                ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(_tile.Latitude, _tile.Longitude, minZoom, cancelTrack: true, 
                    1f, -1);
            }
        }
    }

    [JetBrains.Annotations.UsedImplicitly]
    public class EnableTilesetContextOption : TilesetContextOption {
        public override bool IsValid => AbsorberNetworkSingleton<TilesetNetworkManager>.IsBuilt && _context.isVisible == TilesetPinManager.TileLoadStatus.Hidden;

        protected override void ActivateOptionInternal(bool state) {
            // Ignores state: any activation asks the server to show the tile.
            AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.OnTilesetToggle_ServerRpc(true, _context.tileName);
        }
    }

    [JetBrains.Annotations.UsedImplicitly]
    public class DisableTilesetContextOption : TilesetContextOption {
        /// <summary>
        /// Valid only once the manager singleton is built and the tile is shown. Activation always
        /// asks the server to hide it.
        /// </summary>
        public override bool IsValid => AbsorberNetworkSingleton<TilesetNetworkManager>.IsBuilt && _context.isVisible == TilesetPinManager.TileLoadStatus.Shown;

        protected override void ActivateOptionInternal(bool state) {
            AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.OnTilesetToggle_ServerRpc(false, _context.tileName);
        }
    }
}
