using System;

namespace _Absorber.Core.Services.Weather
{
    /// <summary>
    /// Maps OpenWeatherMap condition ids to the condition groups the weather panels have icons
    /// for, and a group name back to a representative id.
    /// </summary>
    public static class WeatherDataBind
    {
        public enum WeatherGroups
        {
            Unknown,
            Thunderstorm,
            Drizzle,
            Rain,
            Snow,
            Atmosphere,
            Clear,
            Clouds
        }

        /// <summary>
        /// 2xx thunderstorm, 3xx drizzle, 5xx rain, 6xx snow, 7xx atmosphere (mist, fog, ...),
        /// 800 clear, 801-899 clouds; anything else is Unknown.
        /// </summary>
        public static WeatherGroups IdToGroup(int id)
        {
            if (id == 800) return WeatherGroups.Clear;
            return (id / 100) switch
            {
                2 => WeatherGroups.Thunderstorm,
                3 => WeatherGroups.Drizzle,
                5 => WeatherGroups.Rain,
                6 => WeatherGroups.Snow,
                7 => WeatherGroups.Atmosphere,
                8 => WeatherGroups.Clouds,
                _ => WeatherGroups.Unknown
            };
        }

        /// <summary>
        /// The first id of the named group (case ignored); -1 for a name that is no group.
        /// </summary>
        public static int GroupToId(string group)
        {
            if (!Enum.TryParse(group, true, out WeatherGroups parsed))
                return -1;

            return parsed switch
            {
                WeatherGroups.Thunderstorm => 200,
                WeatherGroups.Drizzle => 300,
                WeatherGroups.Rain => 500,
                WeatherGroups.Snow => 600,
                WeatherGroups.Atmosphere => 701,
                WeatherGroups.Clear => 800,
                WeatherGroups.Clouds => 801,
                _ => -1
            };
        }
    }
}
