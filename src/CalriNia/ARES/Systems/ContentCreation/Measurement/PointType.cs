namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    /// <summary>
    /// A point of a measurement.
    /// </summary>
    public enum PointType
    {
        Start,
        Middle,
        End
    }
}
