namespace _Absorber.Infrastructure.Devices.Converters
{
    /// <summary>
    /// Collection of ENUM values that represent known severity levels.<br/>
    /// Explicit ints are given to support save data (protobuf).
    /// </summary>
    public enum DeviceSeverity
    {
        /// <summary>
        /// These numbers are stored in saved data, so existing values must never be renumbered; add
        /// new levels at the end.
        /// </summary>
        Debug       = 0,
        Information = 1,
        Warning     = 2,
        Error       = 3,
        Critical    = 4
    }
}
