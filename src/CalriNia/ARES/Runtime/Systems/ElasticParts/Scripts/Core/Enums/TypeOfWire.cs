namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core.Enums
{
    /// <summary>
    /// How a wire is cloned: along the part, or vertically.
    /// </summary>
    public enum TypeOfWire
    {
        Regular,
        Vertical
    }
}
