/*
 * Saving states; None is 0 and BeforeStart is last, with value 4.
 */
namespace CalriNia.ARES.Systems.SceneManagement
{
    public enum SceneSavingState
    {
        None,
        Pending,
        Succeeded,
        Failed,
        BeforeStart
    }
}
