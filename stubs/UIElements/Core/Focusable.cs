// Stand-in for Unity's UnityEngine.UIElements.Focusable (UI Toolkit): base of elements that can take keyboard focus.
namespace UnityEngine.UIElements
{
    public abstract class Focusable : CallbackEventHandler
    {
        protected Focusable()
        {
            focusable = true;
            tabIndex = 0;
        }

        public abstract FocusController focusController { get; }

        public virtual bool focusable { get; set; }

        public int tabIndex { get; set; }

        /// <summary>
        /// Here delegatesFocus is only stored, and Focus ignores it. In Unity, an element that
        /// delegates focus passes focus on to a focusable child.
        /// </summary>
        public bool delegatesFocus { get; set; }

        public virtual bool canGrabFocus => focusable;

        public virtual void Focus()
        {
            if (focusController != null && canGrabFocus)
                focusController.SwitchFocus(this);
        }

        public virtual void Blur()
        {
            if (focusController != null && focusController.focusedElement == this)
                focusController.SwitchFocus(null);
        }
    }
}
