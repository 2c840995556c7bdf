// Stand-in for Unity's UnityEngine.UIElements.IRuntimePanel (UI Toolkit): a panel of the player.
namespace UnityEngine.UIElements
{
    public interface IRuntimePanel : IPanel
    {
        PanelSettings panelSettings { get; }
    }
}
