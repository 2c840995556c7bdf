using System;
using UnityEngine;

namespace _Absorber.App.Components.UI.Receiver.Abstract
{
    /// <summary>
    /// The scroll control beside a content list: raises ScrollUp/ScrollDown (buttons) or
    /// ScrollValueChanged (a scroll view), and shows which directions are open and where the
    /// visible window lies in the list.
    /// </summary>
    public interface IGenericScroller
    {
        event Action ScrollUp;
        event Action ScrollDown;
        event Action<Vector2> ScrollValueChanged;

        void SetUpState(bool state);
        void SetDownState(bool state);
        void UpdateScrollBar(int maxItems, int viewSize, int currentPosition);
        void SetVisibleState(bool isVisible);
    }
}
