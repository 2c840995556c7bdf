// Stand-in for Unity's UnityEngine.UIElements.ITextSelection (UI Toolkit): text selection state of a text element.
namespace UnityEngine.UIElements
{
    public interface ITextSelection
    {
        bool isSelectable { get; set; }
        int cursorIndex { get; set; }
        int selectIndex { get; set; }
        bool doubleClickSelectsWord { get; set; }
        bool tripleClickSelectsLine { get; set; }
        bool HasSelection();
        void SelectAll();
        void SelectNone();
        void SelectRange(int cursorIndex, int selectionIndex);
    }
}
