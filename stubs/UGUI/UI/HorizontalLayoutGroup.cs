// Stand-in for Unity's UnityEngine.UI.HorizontalLayoutGroup (uGUI): lays children out in a row (no layout is computed).
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup() { }
    }
}
