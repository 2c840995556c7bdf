/*
 * Base for map markers. On Awake it registers with LocationMapService using server authority and
 * the map positioning strategy. Every write to MapCoords is copied into the MarkerData held by
 * MarkerManager, so a regenerated marker reappears where it was last placed. On destroy it removes
 * only its scene entry and keeps the data.
 */
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Core.Utility.Enum.PositionStrategy;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Marker.Manager;

namespace _Absorber.Infrastructure.Managers.Marker
{
    public abstract class Marker : MapLocatable
    {
        private string _markerID;

        public string MarkerID
        {
            get => _markerID;
            set => _markerID = value;
        }

        public override Location MapCoords
        {
            get => base.MapCoords;
            protected set => UpdateMapCoord(value);
        }

        public override void Awake()
        {
            // Registers with server authority; MarkerManager later sets the real authority by
            // marker type.
            MonoBehaviourSingleton<LocationMapService>.Instance.RegisterLocatable(this,new(),
                LocationAuthority.AuthorityServer, transform, PositioningStrategies.PositionStrategyMap);
        }

        private void UpdateMapCoord(Location value)
        {
            base.MapCoords = value;
            // MarkerID must name registered data; an unknown ID gives null and this line throws.
            MonoBehaviourSingleton<MarkerManager>.Instance.GetMarkerDataById(MarkerID).MarkerLocation = value;
        }

        public MarkerData markerData { get; set; }

        public override void OnDestroy()
        {
            MonoBehaviourSingleton<MarkerManager>.Instance.RemoveMarkerFromScene(MarkerID);
            base.OnDestroy();
        }
    }
}
