// Stand-in for Unity's UnityEngine.UI.TextEditBuffer (uGUI): the text, caret and selection of an input field, shared by the uGUI and TextMeshPro input fields.
using System;

namespace UnityEngine.UI
{
    internal sealed class TextEditBuffer
    {
        private string m_Text = string.Empty;
        private int m_Caret;
        private int m_Anchor;

        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? string.Empty;
                m_Caret = Math.Min(m_Caret, m_Text.Length);
                m_Anchor = Math.Min(m_Anchor, m_Text.Length);
            }
        }

        public int characterLimit { get; set; }

        public int caret
        {
            get => m_Caret;
            set => m_Caret = Math.Clamp(value, 0, m_Text.Length);
        }

        public int anchor
        {
            get => m_Anchor;
            set => m_Anchor = Math.Clamp(value, 0, m_Text.Length);
        }

        public bool hasSelection => m_Caret != m_Anchor;

        public void MoveTo(int position)
        {
            caret = position;
            anchor = position;
        }

        public void SelectAll()
        {
            m_Anchor = 0;
            m_Caret = m_Text.Length;
        }

        public void DeleteSelection()
        {
            if (!hasSelection)
                return;
            int start = Math.Min(m_Caret, m_Anchor);
            int end = Math.Max(m_Caret, m_Anchor);
            m_Text = m_Text.Remove(start, end - start);
            MoveTo(start);
        }

        public void Insert(string s)
        {
            DeleteSelection();
            if (string.IsNullOrEmpty(s))
                return;
            if (characterLimit > 0 && m_Text.Length + s.Length > characterLimit)
                s = s.Substring(0, Math.Max(0, characterLimit - m_Text.Length));
            m_Text = m_Text.Insert(m_Caret, s);
            MoveTo(m_Caret + s.Length);
        }

        public void Backspace()
        {
            if (hasSelection)
            {
                DeleteSelection();
                return;
            }
            if (m_Caret == 0)
                return;
            m_Text = m_Text.Remove(m_Caret - 1, 1);
            MoveTo(m_Caret - 1);
        }

        public void Delete()
        {
            if (hasSelection)
            {
                DeleteSelection();
                return;
            }
            if (m_Caret >= m_Text.Length)
                return;
            m_Text = m_Text.Remove(m_Caret, 1);
        }
    }
}
