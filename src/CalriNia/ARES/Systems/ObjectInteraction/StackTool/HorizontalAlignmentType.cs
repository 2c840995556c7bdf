/*
 * Horizontal alignment; Center comes first, so it is the default.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public enum HorizontalAlignmentType
    {
        Center,
        Left,
        Right
    }
}
