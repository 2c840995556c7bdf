// Stand-in for Unity's UnityEngine.UIElements.FocusController (UI Toolkit): tracks the focused element of a panel and sends focus events.
namespace UnityEngine.UIElements
{
    public class FocusController
    {
        public FocusController(IFocusRing focusRing)
        {
            this.focusRing = focusRing;
        }

        internal FocusController() { }

        internal IFocusRing focusRing { get; }

        public Focusable focusedElement { get; private set; }

        internal void ClearFocus() => SwitchFocus(null);

        internal void SwitchFocus(Focusable newFocus)
        {
            Focusable old = focusedElement;
            if (old == newFocus)
                return;
            if (old != null)
            {
                using (FocusOutEvent e = FocusOutEvent.GetPooled(old, newFocus, FocusChangeDirection.unspecified, this))
                    old.SendEvent(e);
            }
            if (newFocus != null)
            {
                using (FocusInEvent e = FocusInEvent.GetPooled(newFocus, old, FocusChangeDirection.unspecified, this))
                    newFocus.SendEvent(e);
            }
            focusedElement = newFocus;
            if (old != null)
            {
                using (BlurEvent e = BlurEvent.GetPooled(old, newFocus, FocusChangeDirection.unspecified, this))
                    old.SendEvent(e);
            }
            if (newFocus != null)
            {
                using (FocusEvent e = FocusEvent.GetPooled(newFocus, old, FocusChangeDirection.unspecified, this))
                    newFocus.SendEvent(e);
            }
        }
    }
}
