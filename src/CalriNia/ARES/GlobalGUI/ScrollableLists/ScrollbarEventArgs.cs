using System;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    /// <summary>
    /// Used to pass the updated scroll value to subscribes to the OnScrollValueChanged event delegate.
    /// </summary>
    public class ScrollConcreteValueEventArgs : EventArgs
    {
        /// <summary>
        /// In relative mode SliderToScrollbarWrapper sends values from -1 to 1. In absolute mode it
        /// passes the slider value unchanged.
        /// </summary>
        public readonly float ScrollValue;

        public ScrollConcreteValueEventArgs(float value)
        {
            ScrollValue = value;
        }
    }

    /// <summary>
    /// Used to pass the currently displayed top ID and remaining ID count to subscribes to the OnScrollValueChanged event delegate of vertical scroll bar.
    /// </summary>
    public class VerticalScrollUpdateIDEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are fixed at construction.
        /// </summary>
        public readonly int NewTopID;
        public readonly int RemainingIDCount;

        public VerticalScrollUpdateIDEventArgs(int newTopID, int remainingIDCount)
        {
            NewTopID = newTopID;
            RemainingIDCount = remainingIDCount;
        }
    }


    /// <summary>
    /// Used to pass the the current horizontal position to subscribes to the OnScrollValueChanged event delegate of horizontal scroll bar.
    /// </summary>
    public class HorizontalScrollUpdateIDEventArgs : EventArgs
    {
        /// <summary>
        /// Fixed at construction, like the other argument types here.
        /// </summary>
        public readonly float CurrentHorizontalPosition;

        public HorizontalScrollUpdateIDEventArgs(float currentHorizontalPosition)
        {
            CurrentHorizontalPosition = currentHorizontalPosition;
        }
    }
}
