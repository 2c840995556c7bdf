/*
 * Box alignment options; Global is an alias of AlignToWorldspace, so both have value 1.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public enum BoxAlingmentType
    {
        FreeMode,
        AlignToWorldspace,
        AlignToModel,
        Global = AlignToWorldspace,
    }
}
