// Stand-in for Unity's UnityEngine.UIElements.IMixedValueSupport (UI Toolkit): a field that can show a mixed value.
namespace UnityEngine.UIElements
{
    public interface IMixedValueSupport
    {
        bool showMixedValue { get; set; }
    }
}
