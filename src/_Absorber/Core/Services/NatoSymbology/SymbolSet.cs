namespace _Absorber.Core.Services.NatoSymbology
{
    /// <summary>
    /// Symbol set, digits 5 and 6 of a symbol identification code; the values are the two digits.
    /// </summary>
    public enum SymbolSet : byte
    {
        Unknown = 0,
        Air = 1,
        AirMissile = 2,
        Space = 5,
        SpaceMissile = 6,
        LandUnit = 10,
        Civil = 11,
        LandEquipment = 15,
        Installations = 20,
        ControlMeasure = 25,
        SeaSurface = 30,
        SeaSubsurface = 35,
        MineWarfare = 36,
        Activities = 40,
        Atmospheric = 45,
        Oceanographic = 46,
        Meteorological = 47,
        SignalsIntelligenceSpace = 50,
        SignalsIntelligenceAir = 51,
        SignalsIntelligenceLand = 52,
        SignalsIntelligenceSurface = 53,
        SignalsIntelligenceSubsurface = 54,
        Cyberspace = 60
    }
}
