/*
 * Has a single member, None, with value 0.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public enum VisualizationMethodType
    {
        None
    }
}
