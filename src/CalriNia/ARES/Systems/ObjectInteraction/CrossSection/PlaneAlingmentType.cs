/*
 * Plane alignment: free mode, or fixed to the XY, XZ or YZ plane.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public enum PlaneAlingmentType
    {
        FreeMode,
        XY,
        XZ,
        YZ
    }
}
