namespace _Absorber.Core.Services.Weather.Data
{
    /// <summary>
    /// The unit a weather temperature is given in.
    /// </summary>
    public enum TemperatureUnit
    {
        Celsius,
        Fahrenheit,
        Kelvin
    }
}
