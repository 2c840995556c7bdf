using System;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    /// <summary>
    /// A scrollbar of a scrollable list. OnScrollValueChanged reports user scrolling,
    /// OnScrollValueSet reports values set from code.
    /// </summary>
    public interface IScrollbar
    {
        event EventHandler<ScrollConcreteValueEventArgs> OnScrollValueChanged;

        event EventHandler<ScrollConcreteValueEventArgs> OnScrollValueSet;

        float ScrollValue { get; }

        bool IsActive { get; }

        void SetActive(bool value);

        void SetScrollValue(float value, bool invokeChangedEvent = true);
    }
}
