using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.HandMenu
{
    /// <summary>
    /// GUI controller of the hand menu bar.
    /// </summary>
    public interface IARESHandMenuGUIController : IGuiController
    {
    }
}
