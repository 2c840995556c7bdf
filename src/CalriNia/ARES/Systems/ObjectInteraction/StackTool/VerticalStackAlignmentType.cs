/*
 * Vertical alignment: Center (the default), Up or Down.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public enum VerticalStackAlignmentType
    {
        Center,
        Up,
        Down
    }
}
