/*
 * Selects whether values are taken in global or local space.
 */
namespace CalriNia.Assembly.Core.Definitions
{
    public enum WorldOrientation
    {
        Global,
        Local
    }
}
