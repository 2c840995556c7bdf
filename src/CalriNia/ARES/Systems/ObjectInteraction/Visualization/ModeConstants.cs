/*
 * Holds one string constant that begins with a space.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    public static class ModeConstants
    {
        public const string BASE_PROFILE_NAME = " Mode Profile";
    }
}
