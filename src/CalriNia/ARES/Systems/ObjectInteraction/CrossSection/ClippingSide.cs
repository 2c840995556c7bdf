/*
 * Clipping side with values +1 and -1; no member is 0, so default(ClippingSide) matches neither.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public enum ClippingSide
    {
        Inside = 1,
        Outside = -1
    }
}
