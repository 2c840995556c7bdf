using _Absorber.Core.Services.Weather.Data;

namespace _Absorber.Core.Services.Weather.Abstract
{
    /// <summary>
    /// The weather at the map's current place, as the weather panels read it.
    /// </summary>
    public interface IWeatherService
    {
        /// <summary>
        /// Null while no weather is known.
        /// </summary>
        WeatherData GetWeatherData();
    }
}
