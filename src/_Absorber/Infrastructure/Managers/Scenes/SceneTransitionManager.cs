using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Events;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Managers.Session;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Services.XRTools;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.Addressable;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Managers.Network;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Sirenix.Serialization;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace _Absorber.Infrastructure.Managers.Scenes
{
    /// <summary>
    /// Loads AbsorberMain additively through Netcode on the host; clients follow the host's scene
    /// loads.
    /// </summary>
    public class SceneTransitionManager : AbsorberManager<SceneTransitionManager>
    {

        private NetworkSceneManager _sceneSystem;

        private Location _initLoc;

        private bool _isLoading;

        public string SceneTargetDevice { get; private set; } = "";

        [OdinSerialize]
        private IXRServiceInjector _injector;

        public override void Awake()
        {
            base.Awake();

            // XR diagnostics and profiler are switched off on non-server builds only; a failure
            // here is ignored so startup continues.
            if (Application.platform != RuntimePlatform.LinuxServer && Application.platform != RuntimePlatform.WindowsServer)
            {
        
                    try
                    {
                        XRToolsInvoker.ToggleDiagnostics(false);
                        XRToolsInvoker.ToggleProfiler(false);
                    }
                    catch 
                    { }

               
            }
        }


        /// <summary>
        ///     <para>Waits for the network connection and launches the Absorber main scene.</para>
        /// </summary>
        public void StartAbsorber()
        {
            InitializeScene().Forget();
        }

        private async UniTaskVoid InitializeScene()
        {
            // The scene manager only exists once the network connection is up.
            await new AbsorberNetworkManager.WaitForConnection();

            _sceneSystem = NetworkManager.Singleton.SceneManager;

            _sceneSystem.OnUnloadEventCompleted += _sceneSystem_OnUnloadEventCompleted;
            _sceneSystem.OnLoadEventCompleted += _sceneSystem_OnLoadEventCompleted;

            if(AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ConnectionStatus != AbsorberNetworkManager.ConnectionType.Host)
            {
                // On a client, loaded is set right away because Netcode's load events fire before
                // this subscription is in place.
                SceneState.IsSceneLoaded = true; //Client doesnt wait for scene load events because they happen too early

                foreach(var i in FindObjectsOfType<MonoBehaviour>().OfType<ISessionComponent>())
                    i.Init();

                // Yield one frame to allow network objects to spawn before attempting to load the map
                await UniTask.Yield();
            }

            // Load the content mode scene first, as it loads the map which all map layers rely upon.
            LoadContentModeScene();
        }

        public void EnableUIClientMode()
        {
            SceneManager.LoadScene("UIClientScene", LoadSceneMode.Additive);

            // Adding 1 keeps the hash at 1 or more, so a hash of 0 still gives a nonzero space
            // hash.
            uint spacehash = 1 + ConversionHelper.GetDeterministicHash(UnityEngine.SystemInfo.deviceUniqueIdentifier);

            MonoBehaviourSingleton<AlignmentAdjustmentManager>.Instance.SetAlignmentSpaceHash(spacehash);
        }

        public void DisableUIClientMode()
        {
            if(SceneManager.GetSceneByName("UIClientScene").isLoaded)
                SceneManager.UnloadSceneAsync("UIClientScene");
            MonoBehaviourSingleton<AlignmentAdjustmentManager>.Instance.Init();
        }


        private void _sceneSystem_OnLoadEventCompleted(string sceneName, LoadSceneMode loadSceneMode, List<ulong> clientsCompleted, List<ulong> clientsTimedOut)
        {
            SceneState.IsSceneLoaded = true;
        }


        private void _sceneSystem_OnUnloadEventCompleted(string sceneName, LoadSceneMode loadSceneMode, List<ulong> clientsCompleted, List<ulong> clientsTimedOut)
        {
            SceneState.IsSceneLoaded = false;
        }

        /// <summary>
        /// async void: exceptions here are not observed by any caller.
        /// </summary>
        private async void LoadContentModeScene()
        {
            await LoadScene("AbsorberMain");
            //After we load our main scene, initialize our own networked map
            MonoBehaviourSingleton<MapManager>.Instance.CreateContentModeMap();

            //Apply the initial location, if one is set
            if (_initLoc != null)
                ActiveMap.Current.SetPosition(_initLoc.Longitude, _initLoc.Latitude);
            //Call Session Component Inits befor loading our content data, this ensures everything gets the callback at close to the same time
            if (AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ConnectionStatus == AbsorberNetworkManager.ConnectionType.Host)
                foreach (ISessionComponent i in FindObjectsOfType<MonoBehaviour>().OfType<ISessionComponent>())
                    i.Init();

            //After finishing up, load the content data
            ContentManager.InitializeAsync(destroyCancellationToken).Forget();
        }

        private void RestartContentModeScene()
        {
            // A new default Location replaces any start position before the reload.
            _initLoc = new Location();

            LoadContentModeScene();

        }

        /// <summary>
        /// Is the loaded scene ready for us to send messages/commands to changed
        /// </summary>
        [PublicAPI]
        public bool IsSceneReady()
        {
            return SceneState.IsSceneLoaded && ActiveMap.IsValidAndLoaded;
        }

        private async UniTask LoadScene(string scene)
        {
            // A second load requested while one is running is dropped, not queued.
            if (_isLoading)
                return;

            _isLoading = true;

            // Only the server issues loads; on a client _isLoading stays true, so later calls
            // return at once.
            if (NetworkManager.Singleton.IsServer)
            {
                _sceneSystem.LoadScene(scene, LoadSceneMode.Additive);

                // Completion depends on OnLoadEventCompleted setting the flag; if that event never
                // fires, this await does not finish.
                await UniTask.WaitUntil(() => SceneState.IsSceneLoaded);

                SceneState.IsSceneLoaded = true;
                _isLoading = false;
            }
        }
    }
}
