// Stand-in for Unity's UnityEngine.UIElements.RepeatButton (UI Toolkit): a button that repeats its action while held.
using System;

namespace UnityEngine.UIElements
{
    public class RepeatButton : TextElement
    {
        public new static readonly string ussClassName = "unity-repeat-button";

        private Clickable m_Clickable;

        /// <summary>
        /// Unlike Unity, whose parameterless RepeatButton adds no Clickable, this one installs a
        /// Clickable with a null action and zero delay and interval.
        /// </summary>
        public RepeatButton() : this(null, 0L, 0L) { }

        public RepeatButton(Action clickEvent, long delay, long interval)
        {
            AddToClassList(ussClassName);
            SetAction(clickEvent, delay, interval);
        }

        public void SetAction(Action clickEvent, long delay, long interval)
        {
            if (m_Clickable != null)
                this.RemoveManipulator(m_Clickable);
            m_Clickable = new Clickable(clickEvent, delay, interval);
            this.AddManipulator(m_Clickable);
        }
    }
}
