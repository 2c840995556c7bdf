/*
 * Fetches weather on the server and shares it with every peer over Netcode. When the server spawns
 * the object, it starts a loop that waits for the active map to finish loading. It then waits
 * until offline mode is off and fetches weather for the map center. After that it waits until the
 * map stops being fully loaded and pauses before the next round. The result is stored in a network
 * variable, and GetWeatherData reads that synced snapshot on any peer. The nested structs follow
 * the OpenWeatherMap current-weather JSON, so their field names must match its keys.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Weather.Abstract;
using _Absorber.Core.Services.Weather.Data;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Absorber;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Threading;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Services.Weather
{
    [AbsLog]
    public partial class OpenWeatherMapService : AbsorberNetworkSingleton<OpenWeatherMapService>, IWeatherService
    {
        #region Model

        /// <summary>
        /// Root of the JSON payload; Newtonsoft binds by member name, so renaming a field leaves it
        /// at its default value.
        /// </summary>
        [Serializable]
        public struct WeatherInformation
        {
            public Coordinates coord;
            /// <summary>
            /// An array because the payload can carry more than one condition.
            /// </summary>
            public Condition[] weather;
            public Temperature main;
            public float visibility;
            public Wind wind;
            public Clouds clouds;
            public float dt;
            public Sys sys;
            public int timezone;
            public int id;
            public string name;
            public int cod;
        }
        [Serializable]
        public struct Sys
        {
            public string country;
            public float sunrise;
            public float sunset;
        }

        [Serializable]
        public struct Clouds
        {
            public float all;
        }

        [Serializable]
        public struct Wind
        {
            public float speed;
            public float deg;
            public float gust;
        }

        [Serializable]
        public struct Temperature
        {
            public float temp;
            public float feels_like;
            public float temp_min;
            public float temp_max;
            public float pressure;
            public float humidity;
        }

        [Serializable]
        public struct Condition
        {
            public int id;
            public string main;
            public string description;
            public string icon;
        }

        [Serializable]
        public struct Coordinates
        {
            public float lon;
            public float lat;
        }

        #endregion
        
        private readonly string _apiKey = "<OPENWEATHERMAP_API_KEY>";
        /// <summary>
        /// Written by the server and read by all peers. NonSerialized keeps Unity from serializing
        /// it, so it must be created here; __initializeVariables throws if it is null.
        /// </summary>
        [NonSerialized] private NetworkVariable<WeatherDataNetworked> _data = new (); 
        
        #region Private Static Fields
        
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<OpenWeatherMapService>());

        #endregion
        
        #region Unity Messages

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // Only the server polls. The token is cancelled on despawn, which ends the loop.
            if (IsServer) ServerWeatherLogic(GetCancellationTokenOnDespawn()).Forget();
        }

        #endregion

        //Server gets the weather.
        private async UniTaskVoid ServerWeatherLogic(CancellationToken token)
        {
            // No fetch happens until the first map load finishes, so ActiveMap.Current must exist
            // by then.
            await UniTask.WaitUntil(() => ActiveMap.Current.IsMapFullyLoaded, cancellationToken: token);
            while (!token.IsCancellationRequested)
            {
                // Polling pauses while the ForceOffline setting is on, and resumes without a
                // restart once it is cleared.
                await UniTask.WaitUntil(() => !ApplicationSettingsManager.Instance.Settings.ServerSettings.ForceOffline, cancellationToken: token);
                if (token.IsCancellationRequested) return;
                await ServerLogic(ActiveMap.Current.GetMapCenterLatLong(), token);
                // One fetch per map-load cycle: the loop stays here until the current map stops
                // being fully loaded, for example while a new map starts loading.
                await UniTask.WaitUntil(() => !ActiveMap.Current.IsMapFullyLoaded, cancellationToken: token);
                // Waits 5000 ms that are not affected by Time.timeScale before the next cycle.
                await UniTask.Delay(5000, true, cancellationToken: token);
            }
        }
        public WeatherData GetWeatherData()
        {
            return ClientLogic();
        }

        /// <summary>
        /// Copies the networked snapshot into a WeatherData. Before the server first writes _data,
        /// this returns the variable's default values.
        /// </summary>
        private WeatherData ClientLogic()
        {
            var data = _data.Value;
            return new WeatherData(data.Temperature, data.CityName.ToString(), data.WeatherCondition.ToString(), data.Unit,
                data.WeatherConditionId);
        }
        #region Private Static Properties

        private static ILogger Logger => _loggerLazy.Value;
        
        #endregion

        #region Destroyed Fields

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<OpenWeatherMapService>());
        }

        #endregion

        #region Dynamic Method Override

        /// <summary>
        /// Registers _data with Netcode: it binds the variable to this behaviour, gives it a name
        /// and adds it to NetworkVariableFields so it is synchronized. The base call comes last.
        /// </summary>
        protected override void __initializeVariables()
        {
            if (_data == null)
            {
                throw new Exception("OpenWeatherMapService._data cannot be null. All NetworkVariableBase instances must be initialized.");
            }
            _data.Initialize(this);
            __nameNetworkVariable(_data, "_data");
            NetworkVariableFields.Add(_data);
            
            base.__initializeVariables();
        }

        protected override void __initializeRpcs()
        {
            base.__initializeRpcs();
        }

        protected override string __getTypeName()
        {
            return nameof(OpenWeatherMapService);
        }
        #endregion
    }
    
}
