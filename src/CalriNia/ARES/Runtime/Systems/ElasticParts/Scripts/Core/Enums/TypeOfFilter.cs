namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core.Enums
{
    /// <summary>
    /// Which axes the intersection filter of a wire clone compares.
    /// </summary>
    public enum TypeOfFilter
    {
        XY,
        Y,
        Z
    }
}
