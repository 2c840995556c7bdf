// Stand-in for Unity's UnityEngine.UIElements.ScrollerVisibility (UI Toolkit): when a ScrollView shows its scrollers.
namespace UnityEngine.UIElements
{
    public enum ScrollerVisibility
    {
        Auto = 0,
        AlwaysVisible = 1,
        Hidden = 2
    }
}
