/*
 * Holds two strings, labelled for the base element and the stacked element.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class SelectedElementsPathChangedSignal
    {
        public string BaseElementText;
        public string StackedElementText;
    }
}
