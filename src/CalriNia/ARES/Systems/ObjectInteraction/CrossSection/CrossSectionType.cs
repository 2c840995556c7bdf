/*
 * Cross section shapes; Box2 and Sphere2 are separate members with values 3 and 4.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public enum CrossSectionType
    {
        Plane,
        Box,
        Sphere,
        Box2,
        Sphere2
    }
}
