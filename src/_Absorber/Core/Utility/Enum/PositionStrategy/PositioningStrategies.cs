namespace _Absorber.Core.Utility.Enum.PositionStrategy
{
    /// <summary>
    /// How a map locatable is placed: LocationMapService builds a static, pin or camera-height
    /// positioning strategy for Static, Pin and Camera and registers nothing for the other values.
    /// Blueprints default to InFrontOfCamera; markers ask for PositionStrategyMap and pinned ghosts
    /// for LAT_LONG_ALTITUDE.
    /// </summary>
    public enum PositioningStrategies
    {
        Static,
        Pin,
        Camera,
        InFrontOfCamera,
        PositionStrategyMap,
        LAT_LONG_ALTITUDE
    }
}
