/*
 * Places four weather displays around the edges of the active map's box collider and keeps their
 * weather data current. Start reads the collider, spawns the four displays as children, then
 * starts a polling loop. The loop first loads weather once and records the map centre, then
 * re-checks every few seconds. It reloads only when the map centre has moved past a small
 * threshold. The recorded centre and the last weather data are shared between the loop and the
 * reload. Update repositions the displays every frame from the collider's current size, and
 * OnDestroy clears the flag that keeps the loop running.
 */
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Weather.Data;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Services.Weather;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace _Absorber.App.Components.Weather
{
    /// <summary>
    /// Manages all display of weather data at a given distance from the map's anchor.
    /// Sets the position of the 4 Displays; requests updates based on the configured delay.
    /// </summary> 
    [Obsolete]
    public class LocalWeatherDisplayManager : MonoBehaviour
    {
        [SerializeField] private float positionFromBaseBottom = 0.16f;
        [SerializeField] private float forwardOffset = 0.01f;
        [SerializeField] private float leftOffset = 0.01f;

        [SerializeField] private GameObject weatherDisplay;
        [SerializeField] private float _secondsBetweenUpdate = 1;

        private Coroutine _weatherUpdate;
        private WeatherData _weatherData;
        private Location _lastPosition;
        private BoxCollider mapCollider;
        /// <summary>
        /// Threshold on the squared latitude/longitude change in degrees. Its square root is about
        /// 0.00158 degrees, so the map centre must move roughly that far before weather is
        /// reloaded.
        /// </summary>
        private float _minDistDif = 0.0000025f;
        public bool UpdateDisplay = true;
        private List<WeatherDisplayData> displays = new();

        private void Start()
        {
            mapCollider = ActiveMap.Current.GetComponent<BoxCollider>();
            // Exactly four displays are created, because UpdateDisplayPositions indexes them 0 to
            // 3 directly.
            for (var i = 0; i < 4; i++)
                displays.Add(Instantiate(weatherDisplay, transform).GetComponent<WeatherDisplayData>());
            StartAsync(destroyCancellationToken).Forget();
        }

        private async UniTaskVoid StartAsync(CancellationToken cancelToken)
        {
            UpdateDisplay = true;
            // Loads once before the loop so that _lastPosition holds a baseline for the first
            // distance check.
            WeatherLoad();

            while (UpdateDisplay)
            {
                GetWeatherData();

                // The loop only sees UpdateDisplay go false after the current wait ends.
                await UniTask.Delay(TimeSpan.FromSeconds(_secondsBetweenUpdate));
            }
        }

        private void WeatherLoad()
        {
            _lastPosition = ActiveMap.Current.GetMapCenterLatLong();
            // Takes whatever data the weather service currently holds and pushes that same object
            // to all four displays.
            _weatherData = AbsorberNetworkSingleton<OpenWeatherMapService>.Instance.GetWeatherData();
            
            foreach (var item in displays)
            {
                item.DisplayUpdate(_weatherData);
            }
        }

        private void Update()
        {
            UpdateDisplayPositions();
        }

        private void UpdateDisplayPositions()
        {
            // Half the collider's x and z size, so the displays sit on its edges. For example, a
            // size of 2 by 2 gives (1, 1).
            var colliderSize = new Vector2(mapCollider.size.x / 2, mapCollider.size.z / 2);

            // Each display goes on one side: +x, -z, -x, then +z. It is pushed outward by
            // forwardOffset and slid along that edge by leftOffset. With half size (1, 1) and
            // offsets 0.01, display 0 lands at (1.01, 0.16, -0.99).
            displays[0].transform.localPosition = new (colliderSize.x + forwardOffset, positionFromBaseBottom, -colliderSize.y + leftOffset);
            displays[1].transform.localPosition = new (-colliderSize.x + leftOffset, positionFromBaseBottom, -colliderSize.y - forwardOffset);
            displays[2].transform.localPosition = new (-colliderSize.x - forwardOffset, positionFromBaseBottom, colliderSize.y - leftOffset);
            displays[3].transform.localPosition = new (colliderSize.x - leftOffset, positionFromBaseBottom, colliderSize.y + forwardOffset);
        }

        private void OnDestroy()
        {
            // Stops the polling loop; it exits at its next condition check.
            UpdateDisplay = false;
        }

        private void GetWeatherData()
        {
            var currentMapCenterPosition = ActiveMap.Current.GetMapCenterLatLong();
            // The differences are cast to float. Moving 0.002 degrees in latitude gives a squared
            // magnitude of 0.000004, which exceeds the threshold and triggers a reload that also
            // resets _lastPosition.
            Vector2 posDif = new Vector2((float)(currentMapCenterPosition.Latitude - _lastPosition.Latitude), (float)(currentMapCenterPosition.Longitude - _lastPosition.Longitude));

            if(posDif.sqrMagnitude > _minDistDif)
            {
                WeatherLoad();
            }
        }

        private async UniTaskVoid WaitForMapToLoad(CancellationToken cancelToken)
        {
            await UniTask.WaitUntil(() => ActiveMap.Current.IsMapFullyLoaded, cancellationToken: cancelToken);

            GetWeatherData();

            foreach (var item in displays)
            {
                item.DisplayUpdate(_weatherData);
            }
        }
    }
}
