using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Managers.Selection;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Selection;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using JobIt.Runtime.Impl.JobScheduler;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Locatable
{
    /// <summary>
    /// The smallest part of a full map locatable. This class is simply responsible for making sure the map object moves accordingly 
    /// to child transform changes, so long as the <see cref="MapLocatable"/> remains a child of the active map instance. 
    /// Do not instantiate, use a <see cref="IMapLocatable"/> instead.
    /// </summary>
    public abstract class MapLocatable : SerializedMonoBehaviour, IMapLocatable, ISelectableComponent, ISelectable
    {
        private readonly MapLocatableProperties _locatableProperties = new();
        private Core.Jobs.Structs.InheritTransformJobElement _jobData;
        public GameObject GameObject => gameObject;
        public Component Owner => this;

        public virtual Location MapCoords
        {
            // Reading before the location service exists returns a default Location instead of
            // touching an unbuilt singleton.
            get =>
                MonoBehaviourSingleton<LocationMapService>.IsBuilt
                    ? (Location)MonoBehaviourSingleton<LocationMapService>.Instance.GetMapCoords(this)
                    : new Location();
            // The write is dropped when the service instance is null, so the position stays
            // wherever the service last had it.
            protected set
            {
                if (MonoBehaviourSingleton<LocationMapService>.Instance != null)
                    MonoBehaviourSingleton<LocationMapService>.Instance.UpdateLocation(this, (NetworkLocation)value);
            }
        }

        public MapLocatableProperties LocatableProperties => _locatableProperties;


        public virtual void Awake()
        {
            RegisterMapLocatable().Forget();
        }

        private async UniTaskVoid RegisterMapLocatable()
        {
            // Waits until the scene is loaded so that the active map exists before it is used as
            // the parent below; cancelled if this object is destroyed first.
            await UniTask.WaitUntil(() => SceneState.IsSceneLoaded, timing: PlayerLoopTiming.EarlyUpdate,
                cancellationToken: destroyCancellationToken);
            // Stops here if the object was destroyed while waiting, so nothing is registered for a
            // dead object.
            if (destroyCancellationToken.IsCancellationRequested)
                return;

            // The job moves this transform with the active map's transform for as long as it stays
            // registered.
            _jobData = new Core.Jobs.Structs.InheritTransformJobElement
            {
                Child = transform,
                Parent = ActiveMap.Current.transform
            };
            UpdateJobScheduler.Register<InheritTransform, Core.Jobs.Structs.InheritTransformJobElement>(from: this,
                _jobData);
        }

        public virtual void OnDestroy()
        {
            WithdrawMapLocatable();
        }

        private void WithdrawMapLocatable()
        {
            // Withdraw is called even when registration never finished because the object was
            // destroyed before the scene loaded.
            UpdateJobScheduler.Withdraw<InheritTransform, Core.Jobs.Structs.InheritTransformJobElement>(from: this);
            MonoBehaviourSingleton<LocationMapService>.Instance.UnregisterLocatable(this);
        }

        /// <summary>
        ///     When you want to move the MapLocatable on the map, call this method.
        ///     For example, if it zooms to a plane, track it's current location.
        ///     If the plane turns right, call this method and calculate the new location for the plane.
        /// </summary>
        /// <param name="location">The new location to set the map locatable to</param>
        /// <param name="smoothMovement">(obsolete)</param>
        public virtual void UpdateLocationOnMap(Location location, bool smoothMovement = true)
        {
            // Goes through the MapCoords setter, which forwards the position to the location
            // service.
            MapCoords = location;
        }

        /// <summary>
        /// Reads MapCoords twice, so each read queries the location service again.
        /// </summary>
        public void CenterMapOnLocatable()
        {
            ActiveMap.Current.CenterMap(MapCoords.Latitude, MapCoords.Longitude);
        }

        public virtual void SetSelected(bool isSelected)
        {
        }
    }
}
