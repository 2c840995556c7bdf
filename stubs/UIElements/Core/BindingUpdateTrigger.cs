// Stand-in for Unity's UnityEngine.UIElements.BindingUpdateTrigger (UI Toolkit): when a binding updates.
namespace UnityEngine.UIElements
{
    public enum BindingUpdateTrigger
    {
        WhenDirty = 0,
        OnSourceChanged = 1,
        EveryUpdate = 2
    }
}
