// Stand-in for Unity's UnityEngine.UIElements.ThemeStyleSheet (UI Toolkit): a theme (TSS) asset for a panel.
namespace UnityEngine.UIElements
{
    public class ThemeStyleSheet : StyleSheet
    {
    }
}
