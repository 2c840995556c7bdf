/*
 * Deletion target cases; None is last, so SingleObject is the default.
 */
namespace CalriNia.ARES.Systems.SceneManagement
{
    public enum TargetDeletionState
    {
        SingleObject,
        HasOnlyLocalObjects,
        None
    }
}
