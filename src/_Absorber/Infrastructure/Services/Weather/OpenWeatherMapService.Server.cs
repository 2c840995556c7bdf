/*
 * Server side of the weather service: builds a current-weather URL from the settings' server path,
 * the location and the API key, sends it with UnityWebRequest, and replaces the networked weather
 * value with the parsed reading.
 */
using System;
using System.Threading;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Services.Weather.Data;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine.Networking;
using ZLogger;

namespace _Absorber.Infrastructure.Services.Weather
{
    public partial class OpenWeatherMapService
    {
        /// <summary>The current-weather call under the settings' weather server address.</summary>
        private const string CurrentWeatherUrl = "{0}/data/2.5/weather?lat={1}&lon={2}&units=metric&appid={3}";

        /// <summary>
        /// Asks the weather server of the settings for the current weather at the location and puts
        /// the reading into the networked value. A failed request or an unreadable answer keeps the
        /// last reading.
        /// </summary>
        private async UniTask ServerLogic(Location location, CancellationToken token)
        {
            // Trailing slashes are trimmed so the path joins "/data" with a single slash. A null
            // path formats as an empty string, leaving a relative URL.
            var server = ApplicationSettingsManager.Instance.Settings.ServerSettings.WeatherServerPath?.TrimEnd('/');
            // Invariant culture keeps a decimal point in the coordinates, so 31.5 is written as
            // 31.5 even where the local culture would write 31,5.
            var url = string.Format(System.Globalization.CultureInfo.InvariantCulture, CurrentWeatherUrl,
                server, location.Latitude, location.Longitude, _apiKey);
            using var request = UnityWebRequest.Get(url);
            try
            {
                await request.SendWebRequest().ToUniTask(cancellationToken: token);
            }
            catch (Exception e) when (e is not OperationCanceledException)
            {
                Logger.ZLogWarning($"Weather request failed: {e.Message}");
                return;
            }

            // A request that completes without throwing can still report a failure result, so the
            // result is checked separately.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Logger.ZLogWarning($"Weather request failed: {request.error}");
                return;
            }

            WeatherInformation information;
            try
            {
                information = JsonConvert.DeserializeObject<WeatherInformation>(request.downloadHandler.text);
            }
            catch (JsonException e)
            {
                Logger.ZLogWarning($"Weather answer could not be read: {e.Message}");
                return;
            }

            // A missing or empty weather array falls back to a default condition, and any null
            // condition text below becomes an empty string.
            var condition = information.weather is { Length: > 0 } ? information.weather[0] : default;
            // The value is replaced as a whole, so the networked reading changes in one
            // assignment. The units=metric part of the URL is why the unit is Celsius.
            _data.Value = new WeatherDataNetworked
            {
                Temperature = information.main.temp,
                Unit = TemperatureUnit.Celsius,
                WeatherConditionId = condition.id,
                CityName = information.name ?? string.Empty,
                WeatherCondition = condition.main ?? string.Empty
            };
        }
    }
}
