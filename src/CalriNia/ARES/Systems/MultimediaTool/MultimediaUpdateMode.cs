/*
 * Kinds of multimedia item change; Create is an alias of Added, so both are 0.
 */
namespace CalriNia.ARES.Systems.MultimediaTool
{
    public enum MultimediaUpdateMode
    {
        Added,
        Deleted,
        Update,
        UpdatePath,
        Create = Added,
    }
}
