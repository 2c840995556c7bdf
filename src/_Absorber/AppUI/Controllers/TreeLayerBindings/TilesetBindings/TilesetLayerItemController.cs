/*
 * Controls one tileset row in the layer tree, bound to a NetcodeTileStatus value. Bind stores the
 * status and fills in the label and checkbox; Unbind clears it, after which every handler logs an
 * error and does nothing. Checking or unchecking the row sends a toggle request to the server only
 * when the new value differs from the tile's current shown state. A double-click moves the shared
 * map to the tileset, preferring the pin's bounds, then its origin, then a location stored on the
 * server. Dispose detaches the click handlers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.UI.ContextMenu;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.UIElements;
using ZLogger;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.TilesetBindings
{
    [AbsLog]
    public partial class TilesetLayerItemController : IDisposable
    {
        private readonly CheckBoxIconListViewElement _root;
        private readonly ContextOptionGroup _contextGroup;

        /// <summary>
        /// Controller for layer items that are children of the tileset
        /// </summary>
        public TilesetLayerItemController(CheckBoxIconListViewElement root, ContextOptionGroup options)
        {
            _contextGroup = options;
            _root = root;

            _root.SetImageClass(Sprite_Assets.AssetsPin);
            _root.focusable = true;

            // Create our context options from the connected group
            _root.RightClicked += OpenContextOptions;

            // Navigation on double klick
            _root.DoubleClicked += NavigateToLocation;

            // **arm our master toggle**
            _root.RegisterValueChangedCallback(OnToggleStateChanged);
        }

        private void OnToggleStateChanged(ChangeEvent<bool> stateEvt)
        {
            var change = stateEvt.newValue;

            // Fail fast
            if (_tileStatus is not {} status)
            {
                Logger.ZLogError($"Attempted to interact with {nameof(_tileStatus)}, but it was unbound!");
                return;
            }

            // Is there a change?

            var isCurrentlyVisible = status.isVisible == TilesetPinManager.TileLoadStatus.Shown;
            // Compares against Shown only: a Shown tile with a checked box, or any other status
            // with an unchecked box, sends no request.
            if (isCurrentlyVisible == change)
            {
                Logger.ZLogTrace($"Tile {status.tileName} was requested to change state to {change}, but was already {status.isVisible}");
                return;
            }

            AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.OnTilesetToggle_ServerRpc(change, status.tileName);
        }

        #region Binding

        /// <summary>
        /// Null means unbound; each handler checks this first.
        /// </summary>
        private TilesetNetworkManager.NetcodeTileStatus? _tileStatus;

        public void Bind(TilesetNetworkManager.NetcodeTileStatus status)
        {
            _tileStatus = status;
            RefreshData();
        }

        public void Unbind()
        {
            // Does not clear the label or checkbox; the next Bind overwrites them.
            _tileStatus = null;
        }

        /// <summary>
        /// Populate context options and open menu.
        /// </summary>
        private void OpenContextOptions(EventBase evt)
        {
            if (_tileStatus is not {} status)
            {
                Logger.ZLogError($"Attempted to interact with {nameof(_tileStatus)}, but it was unbound!");
                return;
            }
            
            _contextGroup.ActivateContextOptionsGroup(status);
        }

        private void NavigateToLocation(EventBase _)
        {
            if (_tileStatus is not {} status)
            {
                Logger.ZLogError($"Attempted to interact with {nameof(_tileStatus)}, but it was unbound!");
                return;
            }

            // Never zooms out past 12: a current zoom of 9 gives 12, while a zoom of 15 stays 15.
            var zoom = Mathf.Max(12, ActiveMap.Current.GetZoomLevel());

            // If our pin is ready, send the camera to the location
            if (AbsorberNetworkSingleton<TilesetNetworkManager>.Instance
                    .TryGetNetworkTilesetBehaviourByName(status.tileName.Value, out var pin))
            {
                // Defaults to the center or the origin point
                double lat;
                double lon;
                // A default value in either bounds field means the pin has no extent, so its
                // origin point is used instead of the centre.
                if (pin.PinMetadata.Latitude_bounds.IsDefault() || pin.PinMetadata.Longitude_bounds.IsDefault())
                {
                    var originPosition = pin.PinMetadata.LatLonAlt;
                    lat = originPosition.LatitudeInDegrees;
                    lon = originPosition.LongitudeInDegrees;
                }
                else
                {
                    // Bounds are treated as radians: bounds averaging 0.6 give about 0.6 × 57.2958
                    // ≈ 34.38 degrees.
                    lat = pin.PinMetadata.Latitude_bounds.Average() * Mathf.Rad2Deg;
                    lon = pin.PinMetadata.Longitude_bounds.Average() * Mathf.Rad2Deg;
                }

                ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(
                    lat,
                    lon,
                    zoom
                );

                return;
            }
            
            // Otherwise, we default back to the location stored on the server.
            if (AbsorberNetworkSingleton<TilesetNetworkManager>.Instance
                    .TryGetNetworkTilesetLocationByName(status.tileName.Value, out var netLocation) &&
                netLocation.HasValue)
            {
                // Only reached when no pin behaviour exists yet and the server holds a stored
                // location; if neither is found, the double-click does nothing.
                var location = netLocation.GetValueOrDefault();
                ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(
                    location.Latitude,
                    location.Longitude,
                    zoom
                );
            }
        }

        private void RefreshData()
        {
            if (_tileStatus is not {} status)
            {
                Logger.ZLogError($"Attempted to interact with {nameof(_tileStatus)}, but it was unbound!");
                return;
            }
            
            var dateBuilder = new StringBuilder();
            dateBuilder.Append(status.tileName.ToString());

            // Empty when the tile has no date, otherwise the short date in parentheses, formatted
            // with the current culture.
            var headingText = status.tileDate.HasDate() ? $"({((DateTime)status.tileDate).ToShortDateString()})" : "";

            var argData = new Dictionary<string, string>
            {
                { "name", status.tileName.ToString() },
                { "date", headingText },
                { "location", status.tileLocation.ToString() }
            };
                    

            _root.LocalizedText = Locale_ListElements.TilesetLabel.WithArguments(argData);
            // Checked for any status other than the enum's default value, and set without notify
            // so refreshing does not send a toggle request.
            _root.SetValueWithoutNotify(status.isVisible != default);
            _root.MarkDirtyRepaint();
        }

        #endregion

        public void Dispose()
        {
            _root.RightClicked -= OpenContextOptions;
            _root.DoubleClicked -= NavigateToLocation;
        }
    }
}
