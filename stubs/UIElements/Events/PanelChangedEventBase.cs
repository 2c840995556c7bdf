// Stand-in for Unity's UnityEngine.UIElements.PanelChangedEventBase (UI Toolkit): base of attach/detach events; tells the panels involved.
namespace UnityEngine.UIElements
{
    public abstract class PanelChangedEventBase<T> : EventBase<T>, IPanelChangedEvent where T : PanelChangedEventBase<T>, new()
    {
        public IPanel originPanel { get; private set; }
        public IPanel destinationPanel { get; private set; }

        protected PanelChangedEventBase()
        {
            bubbles = false;
            tricklesDown = false;
        }

        public static T GetPooled(IPanel originPanel, IPanel destinationPanel)
        {
            T e = GetPooled();
            e.originPanel = originPanel;
            e.destinationPanel = destinationPanel;
            return e;
        }
    }
}
