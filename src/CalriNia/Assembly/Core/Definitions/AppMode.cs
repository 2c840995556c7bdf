/*
 * Application modes; negative values mark states before initialization completes.
 */
namespace CalriNia.Assembly.Core.Definitions
{
    public enum AppMode
    {
        Uninitialized = -2,
        Initializing = -1,

        Admin = 0,
        Training = 1,
        FreeHand = 2
    }
}
