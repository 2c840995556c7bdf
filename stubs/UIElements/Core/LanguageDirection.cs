// Stand-in for Unity's UnityEngine.UIElements.LanguageDirection (UI Toolkit): text direction of an element.
namespace UnityEngine.UIElements
{
    public enum LanguageDirection
    {
        Inherit = 0,
        LTR = 1,
        RTL = 2
    }
}
