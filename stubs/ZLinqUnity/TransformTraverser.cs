// Stand-in for ZLinq.Unity's TransformTraverser (LINQ to Tree over the scene graph): walks a Transform's parent, children and siblings.
using UnityEngine;

namespace ZLinq
{
    public struct TransformTraverser : ITraverser<TransformTraverser, Transform>
    {
        private int _childIndex;
        private int _siblingIndex;

        public TransformTraverser(Transform origin)
        {
            Origin = origin;
            _childIndex = 0;
            _siblingIndex = -1;
        }

        public Transform Origin { get; }

        public TransformTraverser ConvertToTraverser(Transform next) => new(next);

        public bool TryGetHasChild(out bool hasChild)
        {
            hasChild = Origin.childCount > 0;
            return true;
        }

        public bool TryGetChildCount(out int count)
        {
            count = Origin.childCount;
            return true;
        }

        public bool TryGetParent(out Transform parent)
        {
            parent = Origin.parent;
            return parent != null;
        }

        public bool TryGetNextChild(out Transform child)
        {
            if (_childIndex < Origin.childCount)
            {
                child = Origin.GetChild(_childIndex++);
                return true;
            }

            child = null;
            return false;
        }

        public bool TryGetNextSibling(out Transform next)
        {
            var parent = Origin.parent;
            if (parent == null)
            {
                next = null;
                return false;
            }

            if (_siblingIndex < 0) _siblingIndex = Origin.GetSiblingIndex() + 1;
            if (_siblingIndex < parent.childCount)
            {
                next = parent.GetChild(_siblingIndex++);
                return true;
            }

            next = null;
            return false;
        }

        public bool TryGetPreviousSibling(out Transform previous)
        {
            var parent = Origin.parent;
            if (parent == null)
            {
                previous = null;
                return false;
            }

            if (_siblingIndex < 0) _siblingIndex = 0;
            var own = Origin.GetSiblingIndex();
            if (_siblingIndex < own)
            {
                previous = parent.GetChild(_siblingIndex++);
                return true;
            }

            previous = null;
            return false;
        }

        public void Dispose()
        {
        }
    }
}
