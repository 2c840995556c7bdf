// Stand-in for Unity's UnityEngine.UIElements.CustomBinding (UI Toolkit): base of bindings that compute their own value.
namespace UnityEngine.UIElements
{
    public class CustomBinding : Binding
    {
    }
}
