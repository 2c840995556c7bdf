/*
 * Shows one weather reading: temperature, city, condition text and an icon for the condition
 * group. A loop started in Start polls the weather service every 2.5 seconds until the object is
 * destroyed. It loads only while the component is enabled. DisplayUpdate is public, so other code
 * can push data directly as well.
 */
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Services.Weather.Data;
using _Absorber.Core.Services.Weather;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Services.Weather;
using Cysharp.Threading.Tasks;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Absorber.App.Components.Weather
{
    public class WeatherDisplayData : SerializedMonoBehaviour
    {
        public WeatherDataBind.WeatherGroups CurrentWeather { get; set; }

        /// <summary>
        /// A negative value shows the service's condition text; zero or more shows the condition
        /// group's name instead.
        /// </summary>
        [SerializeField] private int conditionOverride = -1;

        [SerializeField] private TMP_Text _temperatureDisplay;
        [SerializeField] private TMP_Text _cityNameDisplay;
        [SerializeField] private TMP_Text _conditionDisplay;
        [SerializeField] private RawImage _conditionImage;
        [SerializeField] private RawImage _pinImage;
        /// <summary>
        /// Groups with no entry here leave the previously shown icon in place.
        /// </summary>
        [SerializeField] private Dictionary<WeatherDataBind.WeatherGroups, Texture> _idToIcon;

        private WeatherData _weatherData;

        private const float SecondsBetweenUpdate = 2.5f;
        /// <summary>
        /// Set by OnEnable and OnDisable. While disabled, the loop keeps waiting but skips loading.
        /// </summary>
        private bool _updateWeather;

        private void Start()
        {
            UpdateWeatherAsync(destroyCancellationToken).Forget();
        }

        private void OnEnable()
        {
            _updateWeather = true;
        }

        private void OnDisable()
        {
            _updateWeather = false;
        }

        private async UniTaskVoid UpdateWeatherAsync(CancellationToken cancelToken)
        {
            while(!cancelToken.IsCancellationRequested)
            {
                if (_updateWeather)
                {
                    WeatherLoad();
                }
                // The destroy token also cancels the wait, so the loop ends during the delay
                // rather than after it.
                await UniTask.Delay(TimeSpan.FromSeconds(SecondsBetweenUpdate), cancellationToken: cancelToken);
            }
        }

        private void WeatherLoad()
        {
            _weatherData = AbsorberNetworkSingleton<OpenWeatherMapService>.Instance.GetWeatherData();
            DisplayUpdate(_weatherData);
        }

        public void DisplayUpdate(WeatherData weatherData)
        {
            // Null or default data leaves everything already shown unchanged, and the pin image is
            // only switched on past this check.
            if (weatherData == null || weatherData.IsDefault())
            {
                return;
            }

            _pinImage.gameObject.SetActive(true);

            // No unit is appended, so a temperature of 25 shows as "25°".
            _temperatureDisplay.text = weatherData.Temperature + "°";
            _cityNameDisplay.text = weatherData.CityName;
            // The group drives CurrentWeather, the icon lookup and, when conditionOverride is set,
            // the condition text.
            var weatherCondition = WeatherDataBind.IdToGroup(weatherData.WeatherConditionId);
            CurrentWeather = weatherCondition;

            _conditionDisplay.text = conditionOverride < 0 ? weatherData.WeatherCondition : weatherCondition.ToString();
            if (_idToIcon.TryGetValue(weatherCondition, out var img))
            {
                _conditionImage.texture = img;
            }
        }
    }
}
