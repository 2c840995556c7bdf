// Stand-in helper for Unity's input fields (uGUI, TextMeshPro): the text, caret and selection of a field and the editing keys, shared by InputField and TMP_InputField.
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

        /// <summary>
        /// Applies one key event as a focused input field would: editing keys, caret moves, typed
        /// characters (through the validator; a validator returning '\0' drops the character).
        /// Returns whether the text changed; submit is set for Return in a single-line field.
        /// </summary>
        public bool Apply(Event e, bool multiLine, Func<char, char> validate, out bool submit)
        {
            submit = false;
            if (e == null || e.type != EventType.KeyDown)
                return false;
            string before = m_Text;
            bool shift = e.shift;
            // No case looks at Control or Command, so the word-wise moves and deletes and the
            // select-all, copy, cut and paste shortcuts of Unity's input fields do nothing special
            // here. Up and Down arrows carry no character and so change nothing, where Unity's
            // fields move the caret by a line.
            switch (e.keyCode)
            {
                case KeyCode.Backspace:
                    Backspace();
                    return before != m_Text;
                case KeyCode.Delete:
                    Delete();
                    return before != m_Text;
                case KeyCode.LeftArrow:
                    if (shift) caret = m_Caret - 1;
                    else MoveTo(hasSelection ? Math.Min(m_Caret, m_Anchor) : m_Caret - 1);
                    return false;
                case KeyCode.RightArrow:
                    if (shift) caret = m_Caret + 1;
                    else MoveTo(hasSelection ? Math.Max(m_Caret, m_Anchor) : m_Caret + 1);
                    return false;
                case KeyCode.Home:
                    if (shift) caret = 0; else MoveTo(0);
                    return false;
                case KeyCode.End:
                    if (shift) caret = m_Text.Length; else MoveTo(m_Text.Length);
                    return false;
                case KeyCode.Return:
                case KeyCode.KeypadEnter:
                    if (!multiLine)
                    {
                        submit = true;
                        return false;
                    }
                    break;
            }
            char c = e.character;
            if (c == '\0' || (char.IsControl(c) && c != '\n'))
                return false;
            // The validator sees only the character; Unity's onValidateInput also receives the
            // current text and the insertion index.
            if (validate != null)
                c = validate(c);
            if (c == '\0')
                return false;
            Insert(c.ToString());
            return before != m_Text;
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
