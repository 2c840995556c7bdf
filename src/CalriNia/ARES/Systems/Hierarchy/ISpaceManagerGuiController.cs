using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.Hierarchy
{
    /// <summary>
    /// GUI controller of the space manager (hierarchy) window.
    /// </summary>
    public interface ISpaceManagerGuiController : IGuiController
    {
    }
}
