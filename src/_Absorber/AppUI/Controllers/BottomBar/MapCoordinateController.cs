/*
 * Mirrors the map's cursor position and zoom level into a MapStateElement. OnSerialize finds the
 * element and creates two signal processors for the cursor raycast and zoom data streams; Bind
 * subscribes to both and, when an active map exists, seeds the element with the current map centre
 * and zoom. Unbind removes both handlers. OnSerialize must run before Bind and Unbind, because the
 * processors start out null.
 */
using System;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Utility;
using _Absorber.Core.Network.Primatives;
using Doozy.Runtime.Signals;
using static Doozy.Runtime.Signals.StreamId;
using JetBrains.Annotations;
using Plugins.Doozy.Runtime.SignalUtility;
using Ulink.Runtime;
using UnityEngine.UIElements;
namespace _Absorber.AppUI.Controllers.BottomBar
{
    [UsedImplicitly, Obsolete]
    public class MapCoordinateController : IUlinkController
    {
        private SignalProcessor<DataStream, Infrastructure.Maps.Extensions.ActiveMapExtensions.MapRaycastResult> _uIClientCursorPoint = null!;
        private SignalProcessor<DataStream, float> _mapZoom = null!;

        private MapStateElement? _mapState;

        public bool RuntimeOnly => false;

        public void OnSerialize(UnityEngine.UIElements.VisualElement element)
        {
            _mapState = element.Q<MapStateElement>();
            
            _uIClientCursorPoint = new SignalProcessor<DataStream, Infrastructure.Maps.Extensions.ActiveMapExtensions.MapRaycastResult>(DataStream.UIClientCursorPoint);
            _mapZoom = new SignalProcessor<DataStream, float>(DataStream.MapZoom);
        }

        public void Bind()
        {
            // Throws MissingVisualElement when OnSerialize found no MapStateElement, before any
            // handler is attached.
            if (_mapState == null)
                throw new MissingVisualElement(nameof(_mapState));
            
            _uIClientCursorPoint.DataReceived += OnPointerData;
            _mapZoom.DataReceived += OnZoomData;
            
            // With no valid active map the handlers stay attached but the element is not seeded.
            if(Infrastructure.Maps.ActiveMap.ActiveMap.IsInvalid)
                return;
                
            _mapState.MapLocation = Infrastructure.Maps.ActiveMap.ActiveMap.Current.GetMapCenterLatLong();
            _mapState.MapZoom = Infrastructure.Maps.ActiveMap.ActiveMap.Current.GetZoomLevel();
        }

        public void Unbind()
        {
            _uIClientCursorPoint.DataReceived -= OnPointerData;
            _mapZoom.DataReceived -= OnZoomData;
        }

        private void OnZoomData(float zoom)
        {
            _mapState!.MapZoom = zoom;
        }

        private void OnPointerData(Infrastructure.Maps.Extensions.ActiveMapExtensions.MapRaycastResult raycastResult)
        {
            // Raycasts without a location are ignored, so the last shown position stays in place.
            if(!raycastResult.location.HasValue)
                return;

            _mapState!.MapLocation = raycastResult.location.Value;
        }
    }
}
