/*
 * Cross section widget groups: box, sphere and plane; BoxGroup is the default.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public enum CrossSectionGroupType
    {
        BoxGroup,
        SphereGroup,
        PlaneGroup
    }
}
