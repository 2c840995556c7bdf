/*
 * Turns a dropdown choice into a simulated weather update. Awake hooks the TMP_Dropdown on the
 * same object. Each selection builds weather data with fixed temperature, unit and id values and
 * the option's label as the condition, then raises the WeatherUpdated UI event.
 */
using _Absorber.Core.Events;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Services.Weather;
using _Absorber.Core.Services.Weather.Data;
using _Absorber.Core.Singleton;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.Weather
{
    public class SimulatedWeatherTrigger : MonoBehaviour
    {
        private TMP_Dropdown dropdown;

        private void Awake()
        {
            dropdown = GetComponent<TMP_Dropdown>();
            dropdown.onValueChanged.AddListener(InvokeSetWeather);
        }

        private void InvokeSetWeather(int option)
        {
            var cond = dropdown.options[option].text.Replace(" ", "");
            var data = new WeatherData(25, "", dropdown.options[option].text, TemperatureUnit.Celsius, 800);
            // The condition id comes from the option label through GroupToId.
            data.WeatherConditionId = WeatherDataBind.GroupToId(dropdown.options[option].text);
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.WeatherUpdated, data);
        }
    }
}
