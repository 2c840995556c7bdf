namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    /// <summary>
    /// What the measurement cursor follows.
    /// </summary>
    public enum MeasurementCursorTarget
    {
        None,
        HandLeft,
        HandRight
    }
}
