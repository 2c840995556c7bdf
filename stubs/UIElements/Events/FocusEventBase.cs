// Stand-in for Unity's UnityEngine.UIElements.FocusEventBase (UI Toolkit): base of focus events; relatedTarget is the other element in the focus change.
namespace UnityEngine.UIElements
{
    public abstract class FocusEventBase<T> : EventBase<T>, IFocusEvent where T : FocusEventBase<T>, new()
    {
        public Focusable relatedTarget { get; private set; }
        public FocusChangeDirection direction { get; private set; }
        protected FocusController focusController { get; private set; }

        public static T GetPooled(IEventHandler target, Focusable relatedTarget, FocusChangeDirection direction, FocusController focusController, bool bIsFocusDelegated = false)
        {
            T e = GetPooled();
            e.target = target;
            e.relatedTarget = relatedTarget;
            e.direction = direction;
            e.focusController = focusController;
            return e;
        }
    }
}
