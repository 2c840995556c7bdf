namespace _Absorber.Core.Services.Weather.Data
{
    /// <summary>
    /// The weather at one place as the weather panels show it: temperature in its unit, the city,
    /// the condition text and the service's condition id (OpenWeatherMap numbering, e.g. 800 =
    /// clear sky).
    /// </summary>
    public class WeatherData
    {
        public WeatherData()
        {
        }

        public WeatherData(float temperature, string cityName, string weatherCondition, TemperatureUnit unit, int weatherConditionId)
        {
            Temperature = temperature;
            CityName = cityName;
            WeatherCondition = weatherCondition;
            Unit = unit;
            WeatherConditionId = weatherConditionId;
        }

        public float Temperature { get; set; }
        public string CityName { get; set; }
        public string WeatherCondition { get; set; }
        public TemperatureUnit Unit { get; set; }
        public int WeatherConditionId { get; set; }

        /// <summary>
        /// True while nothing was filled in: no condition id and no condition text.
        /// </summary>
        public bool IsDefault() => WeatherConditionId == 0 && string.IsNullOrEmpty(WeatherCondition);
    }
}
