/*
 * Signal payload holding the display texts for the base and stacked elements.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
    public class ComparingSelectedElementsPathChangedSignal
    {
        public string BaseElementText;
        public string StackedElementText;
    }
}
