// Stand-in for Unity's UnityEngine.UIElements.TextSelection (UI Toolkit): the text selection state kept by a text element.
namespace UnityEngine.UIElements
{
    internal sealed class TextSelection : ITextSelection
    {
        public bool isSelectable { get; set; }
        public int cursorIndex { get; set; }
        public int selectIndex { get; set; }
        public bool doubleClickSelectsWord { get; set; } = true;
        public bool tripleClickSelectsLine { get; set; } = true;
        internal int textLength { get; set; } = int.MaxValue;

        public bool HasSelection() => cursorIndex != selectIndex;

        /// <summary>
        /// Nothing here updates textLength, so SelectAll puts the cursor at int.MaxValue rather
        /// than at the end of the text, as Unity does.
        /// </summary>
        public void SelectAll()
        {
            selectIndex = 0;
            cursorIndex = textLength;
        }

        public void SelectNone() => selectIndex = cursorIndex;

        public void SelectRange(int cursorIndex, int selectionIndex)
        {
            this.cursorIndex = cursorIndex;
            selectIndex = selectionIndex;
        }
    }
}
