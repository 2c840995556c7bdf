/*
 * Defines the contract every concrete map implements, plus a pointer-event receiver that lets
 * other objects hand their input over to the map. AbsorberMap is an Odin-serialized MonoBehaviour
 * whose Awake registers it with its pin factory, so that pins built later know which map and
 * prefab to use. Subclasses implement coordinate, zoom, elevation and layer work. The few concrete
 * members only combine those abstract calls. The receiver's default methods move an ongoing drag
 * or a click from the object that received it onto the map's GameObject.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Maps.Pins.Abstract;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Absorber.Core.Maps.Absorber
{
    /// <summary>
    /// Bundles every pointer callback the map needs into one interface, so one serialized reference
    /// can hold any receiver and the default methods below can target it.
    /// </summary>
    public interface IAbsorberMapEventReceiver : IPointerDownHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public GameObject GameObject { get; }
        /// <summary>
        /// The caller gets end-drag while pointerDrag still names it. Then pointerDrag is pointed
        /// at the map, so the event system routes the rest of this drag there, and the map gets
        /// begin-drag so its drag state starts fresh. Swapping the first two steps would leave the
        /// caller without its end-drag.
        /// </summary>
        public void SwapDragTargetToMap(GameObject caller, PointerEventData eventData)
        {
            ExecuteEvents.Execute<IEndDragHandler>(caller, eventData, ExecuteEvents.endDragHandler);
            eventData.pointerDrag = GameObject;
            ExecuteEvents.Execute<IBeginDragHandler>(GameObject, eventData, ExecuteEvents.beginDragHandler);
        }

        public void SwapClickTargetToMap(GameObject caller, PointerEventData eventData)
        {
            // Setting pointerClick before executing lets click handlers that read it see the map
            // as the target.
            eventData.pointerClick = this.GameObject;
            ExecuteEvents.Execute<IPointerClickHandler>(this.GameObject, eventData, ExecuteEvents.pointerClickHandler);
        }
    }
    
    public abstract class AbsorberMap : SerializedMonoBehaviour, IAbsorberMap
    {
        /// <summary>
        /// Collider marking the map's extent, returned by GetBoundingCollider unless a subclass
        /// overrides it.
        /// </summary>
        [SerializeField] protected BoxCollider mapBounds;

        public Action OnMapUpdated;

        public abstract bool IsMapFullyLoaded { get; }
        public abstract bool HasMapLoaded { get; }
        
        public bool MapCentered { get; protected set; }
        public bool IsMapAnimating { get; set; }
        public virtual bool IsMapEllipsoid { get; protected set; }

        /// <summary>
        /// OdinSerialize lets the inspector hold abstract and interface-typed references such as
        /// this factory and the event receiver, which Unity's own serializer cannot store.
        /// </summary>
        [OdinSerialize]
        public MapPinFactoryBase PinFactory { get; protected set; }
        
        [OdinSerialize]
        public GameObject PinPrefab { get; protected set; }
        
        [OdinSerialize]
        public IAbsorberMapEventReceiver EventReceiver { get; protected set; }

        public virtual void Awake()
        {
            // PinFactory must already be assigned through serialization, or this call throws a
            // NullReferenceException. Overrides should call the base so the factory still learns
            // its map and prefab.
            PinFactory.SetActiveMap(this);
            PinFactory.SetPinPrefab(PinPrefab);
        }

        public virtual void OnDestroy()
        {
            // Dropping every subscriber keeps the destroyed map from holding listeners alive or
            // invoking them.
            OnMapUpdated = null;
        }

        public abstract float GetBaseBoardHeight();
        public virtual Vector3 CalculateWorldDeltaBetweenLocations(Location before, Location after)
        {
            // Both points go through LocationToWorldPoint, so the delta is in the subclass's
            // current world frame. For example, before at (1, 0, 2) and after at (4, 0, 6) gives
            // (3, 0, 4).
            var beforeWorldPoint = LocationToWorldPoint(before);
            return LocationToWorldPoint(after) - beforeWorldPoint;
        }
        public abstract float GetBestElevationYScale(double tlx, double tly, double brx, double bry);

        public abstract void SetZoomLevel(float zoom);

        public abstract float GetZoomLevel();

        public abstract UniTask SetMapStateSmooth(double lat, double lng, float zoom, float timescale = 1f,
            int curveIndex = 0, CancellationToken token = default);

        public abstract void CancelMapStateSmooth();
        public abstract Vector2 GetBottomRightCoordinates();
        public abstract Vector2 GetCoordsByWorldPosition(Vector3 position);
        public abstract Vector4 GetCoordsByWorldPositionWithAlt(Vector3 position);
        public abstract void GetCoordsByWorldPosition(Vector3 position, out double lng, out double lat);
        public virtual Collider GetBoundingCollider() => mapBounds;

        public virtual void CenterMap(double latitude, double longitude)
        {
            // CenterMap takes latitude first but SetPosition takes longitude first, so the
            // arguments are swapped here. MapCentered is set only after SetPosition returns.
            SetPosition(longitude, latitude);
            MapCentered = true;
        }

        public abstract Vector2 GetTopLeftCoordinates();
        public abstract Vector3 GetWorldPositionWithElevation(Vector2 lnglat);
        public abstract void SetPosition(double lng, double lat);
        public abstract Vector2 GetPosition();

        public abstract void GetPosition(out double lng, out double lat);
        public abstract Vector3 LocationToWorldPoint(Location loc);

        public abstract float GetMaxZoom();

        public abstract float GetMinZoom();
        public abstract Vector2 GetMapDimensions();
        public abstract Vector2 GetMinMapDimensions();
        public abstract Vector2 GetMaxMapDimensions();
        public abstract void SetDimensions(Vector2 newDimensions);
        
        public abstract Location GetMapCenterLatLong();

        public abstract void UpdateElevationTileLayerService(IService<ElevationLayerDefinition> service, bool state);

        public abstract void UpdateTextureTileLayerService(IService<TextureLayerDefinition> textureService,
            bool state = true);

        public abstract void SetMapDetailLevel(float detailLevel);
        
        public abstract float GetMapDetail();
        
        public abstract float LocalMapBaseHeight { get; set; }

        public abstract float ElevationScale { get; set; }

        public abstract double ElevationBaseline { get; }

        /// <summary>
        /// Scaling factor to adjust basemap scaling when elevation is scaled
        /// </summary>
        public abstract float GetMapScalingRatio();

        /// <summary>
        /// Gets Z axis offset for the sea level plane at the given location
        /// </summary>
        public abstract float GetSeaLevelOffsetAtLocation(Vector2 lngLat);
        
        
        public abstract Vector3 GetMapCenterWorldPoint();
        
        public abstract void GetMapCorners(out double westLon, out double eastLon, out double northLat, out double southLat);
    }
}
