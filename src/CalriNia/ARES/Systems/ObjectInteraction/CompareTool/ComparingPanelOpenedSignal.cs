/*
 * Signal reporting whether the comparing panel is open; the parameterless constructor leaves
 * IsOpen false.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
    public class ComparingPanelOpenedSignal
    {
        public bool IsOpen;

        public ComparingPanelOpenedSignal() { }
        public ComparingPanelOpenedSignal(bool isOpen)
        {
            IsOpen = isOpen;
        }
    }
}
