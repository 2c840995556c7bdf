/*
 * Holds one flag for whether the stacking panel is open; the empty constructor leaves it false.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class StackingPanelOpenedSignal
    {
        public bool IsOpen;

        public StackingPanelOpenedSignal()
        {
        }
        public StackingPanelOpenedSignal(bool isOpen)
        {
            IsOpen = isOpen;
        }
    }
}
