// Stand-in for Unity's UnityEngine.UIElements.VisualElementStyleSheetSet (UI Toolkit): the style sheets attached to an element.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public struct VisualElementStyleSheetSet
    {
        private readonly VisualElement _element;

        internal VisualElementStyleSheetSet(VisualElement element)
        {
            _element = element;
        }

        private List<StyleSheet> Sheets
        {
            get
            {
                var list = _element.GetProperty("styleSheets") as List<StyleSheet>;
                if (list == null)
                {
                    list = new List<StyleSheet>();
                    _element.SetProperty("styleSheets", list);
                }
                return list;
            }
        }

        public int count => Sheets.Count;

        public StyleSheet this[int index] => Sheets[index];

        /// <summary>
        /// A null sheet is silently ignored here, unlike Unity, which throws ArgumentNullException
        /// for it.
        /// </summary>
        public void Add(StyleSheet styleSheet)
        {
            if (styleSheet != null && !Sheets.Contains(styleSheet))
            {
                Sheets.Add(styleSheet);
                _element.MarkDirtyRepaint();
            }
        }

        public bool Remove(StyleSheet styleSheet)
        {
            bool removed = Sheets.Remove(styleSheet);
            if (removed)
                _element.MarkDirtyRepaint();
            return removed;
        }

        /// <summary>
        /// Clearing marks nothing dirty here, unlike Add and Remove in this stub and unlike Unity,
        /// whose Clear also updates the element's styles.
        /// </summary>
        public void Clear() => Sheets.Clear();

        public bool Contains(StyleSheet styleSheet) => Sheets.Contains(styleSheet);
    }
}
