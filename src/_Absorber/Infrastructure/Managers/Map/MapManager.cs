/*
 * Creates and positions the session's shared map. On the host, it instantiates the map prefab
 * under the scene's map container, spawns it on the network, sizes it, and then either loads an
 * auto-save or centres it on the default spawn location. Start decides whether this instance may
 * spawn. CreateContentModeMap clears that permission after a completed run, so later calls return
 * early. UpdateMapLocation moves the active map either at once or through an eased coroutine, and
 * a new coroutine replaces any one already running.
 */
using System;
using System.Collections;
using Cysharp.Threading.Tasks;
using _Absorber.Core.Extensions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Session;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.TestTools;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace _Absorber.Infrastructure.Managers.Map
{
    [AbsLog]
    public class MapManager : AbsorberManager<MapManager>, ISessionComponent
    {
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapManager>());

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs when the runtime's subsystems register, so a logger created in an earlier play
            // session is replaced rather than reused when static fields survive.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapManager>());
            }
        }
        
        [SerializeField] private GameObject _mapPrefab;
        private Coroutine activeMapMovement;
        private AnimationCurve sCurve;

        private bool _canSpawn = false;

        public override void Awake()
        {
            base.Awake();

            if (_mapPrefab == null)
            {
                // Used only when no prefab was assigned on the component.
                _mapPrefab = Resources.Load<GameObject>("OnlineAbsorberMap");
            }

            // An ease-in/ease-out curve from (0,0) to (1,1). SmoothMapMovement uses it to shape
            // its progress between 0 and 1.
            sCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }

        public void Start()
        {
            // Only a host creates the map, so clients never call CreateContentModeMap's spawning
            // path.
            _canSpawn = AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ConnectionStatus == AbsorberNetworkManager.ConnectionType.Host;

            if (!_canSpawn)
                return;

            CreateContentModeMap();
        }

        public void CreateContentModeMap()
        {
            if (!_canSpawn)
                return;

            // Returns without clearing _canSpawn, so a later call can still create the map once a
            // container exists.
            if (AbsorberSceneManager.Instance.MapContainer == null)
                return;

            var mapContainer = AbsorberSceneManager.Instance.MapContainer.transform;
            // An existing map is kept, but sizing and auto-save loading below still run.
            if (mapContainer.GetComponentInChildren<AbsorberMap>() == null)
            {
                GameObject mapObject = Instantiate(_mapPrefab);
                // The map is network-spawned before re-parenting. If re-parenting throws, only a
                // warning is logged and the spawned map stays where it is.
                mapObject.GetComponent<NetworkObject>().Spawn(true);
                try
                {
                    mapObject.transform.parent = mapContainer;
                    mapObject.transform.localPosition = Vector3.zero;
                }
                catch
                {
                    Logger.Warning(this, "Invalid re-parent on map!");
                }
            }

            float maxDim = ApplicationSettingsManager.Instance.Settings.MapSettings.MapMaxDim - 0.001f;
            // Fixed size 1.78 clamped to [0.1, MapMaxDim - 0.001]. For example, MapMaxDim 1.5
            // gives 1.499, while MapMaxDim 3 keeps 1.78.
            float dimensions = Mathf.Clamp(1.78f, 0.1f, maxDim);
            ActiveMap.Current.SetDimensions(new Vector2(dimensions, dimensions));

            TryLoadAutoSave();
            _canSpawn = false;
        }

        private void TryLoadAutoSave()
        {
            // On a non-server, neither the auto-save nor the default position is applied.
            if (!NetworkManager.Singleton.IsServer)
                return;

            if (AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.HasAutoSave())
            {
                // Started without awaiting. In this branch the default position is not set.
                AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.LoadAutoSave().Forget();
            }
            else
            {
                SetDefaultState();
            }
        }

        private void SetDefaultState()
        {
            // A missing default spawn location puts the map at longitude 0, latitude 0.
            ActiveMap.Current.SetPosition(ActiveMap.DefaultSpawnLocation?.Longitude ?? 0, ActiveMap.DefaultSpawnLocation?.Latitude ?? 0);
        }

        public void UpdateMapLocation(double lng, double lat, bool smooth = false, float mapLerpTime = 1.5f)
        {
            if (!smooth)
            {
                ActiveMap.Current.SetPosition(lng, lat);
                return;
            }
            // Stops a previous glide so two coroutines do not both set the position.
            if (activeMapMovement != null)
                StopCoroutine(activeMapMovement);

            activeMapMovement = StartCoroutine(
                SmoothMapMovement(ActiveMap.Current.GetPosition(), new Vector2((float)lng, (float)lat), mapLerpTime));
        }

        [ExcludeFromCoverage]
        IEnumerator SmoothMapMovement(Vector2 location, Vector2 target, float mapLerpTime)
        {
            // A large jump skips animation. Moving 0.3 in longitude gives 0.09 > 0.05, so the map
            // is set directly.
            if ((location - target).sqrMagnitude > .05f)
            {
                UpdateMapLocation(target.x, target.y);
                yield break;
            }
            // Each frame advances by the frame time and sets an eased position. The calls pass
            // smooth=false, so they never start another coroutine.
            for (float time = 0; time <= mapLerpTime; time += Time.deltaTime)
            {
                float t = sCurve.Evaluate(time / mapLerpTime);
                Vector2 lastGeo = Vector2.Lerp(location, target, t);
                UpdateMapLocation(lastGeo.x, lastGeo.y);
                yield return null;
            }

            // The loop can end before the curve reaches 1, so the exact target is set last.
            UpdateMapLocation(target.x, target.y);
        }

        [ExcludeFromCoverage]
        public void CleanUp()
        {
            // Destroys only this component; its GameObject remains.
            Destroy(this);
        }

        [ExcludeFromCoverage]
        public void Init()
        {
        }
    }
}
