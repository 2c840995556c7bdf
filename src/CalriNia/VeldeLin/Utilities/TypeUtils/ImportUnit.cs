namespace CalriNia.VeldeLin.Utilities.TypeUtils
{
    /// <summary>
    /// Length unit a model file was drawn in. The import-unit drop-down lists them in this order.
    /// </summary>
    public enum ImportUnit
    {
        Millimeter,
        Centimeter,
        Decimeter,
        Meter,
        Inch,
        Foot
    }
}
