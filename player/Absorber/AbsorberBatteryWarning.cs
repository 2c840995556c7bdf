using _Absorber.App.Utility;

namespace Absorber.Player
{
    /// <summary>AbsorberMain's headset battery warning (006): it reads the battery the launcher reports for this user.</summary>
    internal static class AbsorberBatteryWarning
    {
        public static void AddToMain() => AbsorberScenes.SceneObject("BatteryStatusWarning", typeof(BatteryStatusWarningController));
    }
}
