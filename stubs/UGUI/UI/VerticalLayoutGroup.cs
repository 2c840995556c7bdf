// Stand-in for Unity's UnityEngine.UI.VerticalLayoutGroup (uGUI): lays children out in a column (no layout is computed).
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup() { }
    }
}
