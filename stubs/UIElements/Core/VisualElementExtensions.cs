// Stand-in for Unity's UnityEngine.UIElements.VisualElementExtensions (UI Toolkit): manipulators and coordinate changes on elements.
namespace UnityEngine.UIElements
{
    public static class VisualElementExtensions
    {
        public static void AddManipulator(this VisualElement ele, IManipulator manipulator)
        {
            if (manipulator != null)
                manipulator.target = ele;
        }

        public static void RemoveManipulator(this VisualElement ele, IManipulator manipulator)
        {
            // Unity clears the target whatever element the manipulator is on, but this stub leaves
            // alone a manipulator attached to another element.
            if (manipulator != null && manipulator.target == ele)
                manipulator.target = null;
        }

        public static Vector2 ChangeCoordinatesTo(this VisualElement src, VisualElement dest, Vector2 point)
        {
            return dest.WorldToLocal(src.LocalToWorld(point));
        }

        public static Rect ChangeCoordinatesTo(this VisualElement src, VisualElement dest, Rect rect)
        {
            return dest.WorldToLocal(src.LocalToWorld(rect));
        }

        public static void StretchToParentSize(this VisualElement elem)
        {
            IStyle s = elem.style;
            s.position = Position.Absolute;
            s.left = 0f;
            s.top = 0f;
            s.right = 0f;
            s.bottom = 0f;
        }

        public static void StretchToParentWidth(this VisualElement elem)
        {
            IStyle s = elem.style;
            s.position = Position.Absolute;
            s.left = 0f;
            s.right = 0f;
        }
    }
}
