// Stand-in for Unity's UnityEngine.UIElements.UQueryExtensions (UI Toolkit): Q and Query on elements.
namespace UnityEngine.UIElements
{
    public static class UQueryExtensions
    {
        public static T Q<T>(this VisualElement e, string name = null, params string[] classes) where T : VisualElement
        {
            // A null element gives null here because the query over it matches nothing; Unity
            // throws ArgumentNullException instead.
            return Query<T>(e, name, classes).First();
        }

        public static VisualElement Q(this VisualElement e, string name = null, params string[] classes)
        {
            return Query<VisualElement>(e, name, classes).First();
        }

        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            return Query<T>(e, name, className).First();
        }

        public static VisualElement Q(this VisualElement e, string name = null, string className = null)
        {
            return Query<VisualElement>(e, name, className).First();
        }

        public static UQueryBuilder<VisualElement> Query(this VisualElement e, string name = null, params string[] classes)
        {
            return Query<VisualElement>(e, name, classes);
        }

        public static UQueryBuilder<VisualElement> Query(this VisualElement e, string name = null, string className = null)
        {
            return Query<VisualElement>(e, name, className);
        }

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, params string[] classes) where T : VisualElement
        {
            UQueryBuilder<T> q = new UQueryBuilder<T>(e).Name(name);
            if (classes != null)
            {
                foreach (string c in classes)
                    q = q.Class(c);
            }
            return q;
        }

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            return new UQueryBuilder<T>(e).Name(name).Class(className);
        }

        public static UQueryBuilder<VisualElement> Query(this VisualElement e) => new UQueryBuilder<VisualElement>(e);
    }
}
