using System;
using System.Collections.Generic;
using _Absorber.App.Components.Weather;
using _Absorber.Core.Services.Weather;
using _Absorber.Infrastructure.Services.Weather;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Absorber.Player
{
    /// <summary>
    /// The map's weather: 001's OpenWeatherMapService on the map prefab (the host asks the settings' weather server for the
    /// map centre's weather and shares the reading) and 006's weather panel on the map's base board, with a blank icon
    /// per condition group (the icons are not in the repo).
    /// </summary>
    internal static class AbsorberWeather
    {
        public static void AddToMap(GameObject root, GameObject baseboard)
        {
            root.AddComponent<OpenWeatherMapService>();

            var panel = AbsorberScenes.Child(baseboard, "WeatherDisplay");
            var display = panel.AddComponent<WeatherDisplayData>();
            AbsorberScenes.Set(display, "_temperatureDisplay", AbsorberScenes.Child(panel, "Temperature").AddComponent<TextMeshPro>());
            AbsorberScenes.Set(display, "_cityNameDisplay", AbsorberScenes.Child(panel, "City").AddComponent<TextMeshPro>());
            AbsorberScenes.Set(display, "_conditionDisplay", AbsorberScenes.Child(panel, "Condition").AddComponent<TextMeshPro>());
            AbsorberScenes.Set(display, "_conditionImage", AbsorberScenes.Child(panel, "ConditionIcon").AddComponent<RawImage>());
            var pin = AbsorberScenes.Child(panel, "Pin");
            pin.SetActive(false);
            AbsorberScenes.Set(display, "_pinImage", pin.AddComponent<RawImage>());
            var icons = new Dictionary<WeatherDataBind.WeatherGroups, Texture>();
            foreach (WeatherDataBind.WeatherGroups group in Enum.GetValues(typeof(WeatherDataBind.WeatherGroups)))
                icons[group] = new Texture2D(8, 8) { name = group.ToString() };
            AbsorberScenes.Set(display, "_idToIcon", icons);
        }
    }
}
