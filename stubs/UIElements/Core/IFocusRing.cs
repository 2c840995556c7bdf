// Stand-in for Unity's UnityEngine.UIElements.IFocusRing (UI Toolkit): order in which elements take focus.
namespace UnityEngine.UIElements
{
    public interface IFocusRing
    {
        FocusChangeDirection GetFocusChangeDirection(Focusable currentFocusable, EventBase e);
        Focusable GetNextFocusable(Focusable currentFocusable, FocusChangeDirection direction);
    }
}
