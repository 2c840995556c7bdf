/*
 * Stacking modes: None, then seven inside and seven outside modes, each either centered or
 * pointing up or down along X, Y or Z.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public enum StackingModeType
    {
        None,
        InsideCenter,
        InsideXUp,
        InsideXDown,
        InsideYUp,
        InsideYDown,
        InsideZUp,
        InsideZDown,
        OutsideCenter,
        OutsideXUp,
        OutsideXDown,
        OutsideYUp,
        OutsideYDown,
        OutsideZUp,
        OutsideZDown,
    }
}
