// Stand-in for Odin Inspector's Sirenix.OdinInspector.ButtonSizes and ButtonStyle: inspector button look.
namespace Sirenix.OdinInspector
{
    public enum ButtonSizes
    {
        Small = 0,
        Medium = 22,
        Large = 31,
        Gigantic = 62,
    }

    public enum ButtonStyle
    {
        CompactBox,
        FoldoutButton,
        Box,
    }
}
