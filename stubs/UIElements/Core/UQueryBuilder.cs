// Stand-in for Unity's UnityEngine.UIElements.UQueryBuilder (UI Toolkit): a query over an element and its descendants, built by Q/Query.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public struct UQueryBuilder<T> where T : VisualElement
    {
        private readonly VisualElement _root;
        private List<Func<VisualElement, bool>> _filters;

        public UQueryBuilder(VisualElement visualElement)
        {
            _root = visualElement;
            _filters = new List<Func<VisualElement, bool>>();
        }

        private UQueryBuilder<T> With(Func<VisualElement, bool> f)
        {
            var copy = new UQueryBuilder<T>(_root);
            copy._filters.AddRange(_filters ?? new List<Func<VisualElement, bool>>());
            copy._filters.Add(f);
            return copy;
        }

        public UQueryBuilder<T> Class(string classname) => classname == null ? this : With(e => e.ClassListContains(classname));

        public UQueryBuilder<T> Name(string id) => id == null ? this : With(e => e.name == id);

        public UQueryBuilder<T> Where(Func<T, bool> selectorPredicate) => With(e => e is T t && selectorPredicate(t));

        public UQueryBuilder<T> Visible() => With(e => e.visible);

        public UQueryBuilder<T> Enabled() => With(e => e.enabledInHierarchy);

        public UQueryBuilder<T> Focused() => With(e => e.focusController != null && e.focusController.focusedElement == e);

        public UQueryBuilder<T> Build() => this;

        private IEnumerable<T> Matches()
        {
            if (_root == null)
                yield break;
            var stack = new Stack<VisualElement>();
            stack.Push(_root);
            var order = new List<VisualElement>();
            Collect(_root, order);
            List<Func<VisualElement, bool>> filters = _filters;
            foreach (VisualElement e in order)
            {
                if (!(e is T t))
                    continue;
                bool ok = true;
                if (filters != null)
                {
                    foreach (Func<VisualElement, bool> f in filters)
                    {
                        if (!f(e))
                        {
                            ok = false;
                            break;
                        }
                    }
                }
                if (ok)
                    yield return t;
            }
        }

        private static void Collect(VisualElement e, List<VisualElement> order)
        {
            order.Add(e);
            foreach (VisualElement child in e.hierarchy.Children())
                Collect(child, order);
        }

        public T First()
        {
            foreach (T t in Matches())
                return t;
            return null;
        }

        public T Last()
        {
            T last = null;
            foreach (T t in Matches())
                last = t;
            return last;
        }

        public T AtIndex(int index)
        {
            int i = 0;
            foreach (T t in Matches())
            {
                if (i++ == index)
                    return t;
            }
            return null;
        }

        public List<T> ToList() => new List<T>(Matches());

        public void ToList(List<T> results) => results.AddRange(Matches());

        public void ForEach(Action<T> funcCall)
        {
            foreach (T t in ToList())
                funcCall(t);
        }

        public List<T2> ForEach<T2>(Func<T, T2> funcCall)
        {
            var result = new List<T2>();
            foreach (T t in ToList())
                result.Add(funcCall(t));
            return result;
        }

        public UQueryBuilder<T2> Children<T2>(string name = null, string className = null) where T2 : VisualElement
        {
            T first = First();
            // This re-roots on the first match only and searches its whole subtree, that match
            // included. Unity's Children keeps the rules so far and selects only the direct
            // children of every match.
            UQueryBuilder<T2> q = new UQueryBuilder<T2>(first);
            return q.Name(name).Class(className);
        }

        public UQueryBuilder<T2> Descendents<T2>(string name = null, string className = null) where T2 : VisualElement
        {
            // This gives the same result as Children in this stub. In Unity, Descendents selects
            // all descendants of the current matches, while Children selects only direct children.
            return Children<T2>(name, className);
        }

        public UQueryBuilder<T2> OfType<T2>(string name = null, string className = null) where T2 : VisualElement
        {
            // This starts over from the root and drops the filters added so far. In Unity, OfType
            // narrows the current query to the type.
            return new UQueryBuilder<T2>(_root).Name(name).Class(className);
        }
    }
}
