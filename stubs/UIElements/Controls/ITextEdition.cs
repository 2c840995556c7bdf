// Stand-in for Unity's UnityEngine.UIElements.ITextEdition (UI Toolkit): text editing options of a text input.
using System;

namespace UnityEngine.UIElements
{
    public interface ITextEdition
    {
        bool multiline { get; set; }
        bool isReadOnly { get; set; }
        int maxLength { get; set; }
        string placeholder { get; set; }
        bool isDelayed { get; set; }
        char maskChar { get; set; }
        bool isPassword { get; set; }
        bool hidePlaceholderOnFocus { get; set; }
    }
}
