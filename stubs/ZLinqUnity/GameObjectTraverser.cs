// Stand-in for ZLinq.Unity's GameObjectTraverser (LINQ to Tree over the scene graph): walks a GameObject's hierarchy through its Transform.
using UnityEngine;

namespace ZLinq
{
    public struct GameObjectTraverser : ITraverser<GameObjectTraverser, GameObject>
    {
        private TransformTraverser _transform;

        public GameObjectTraverser(GameObject origin)
        {
            Origin = origin;
            _transform = new TransformTraverser(origin.transform);
        }

        public GameObject Origin { get; }

        public GameObjectTraverser ConvertToTraverser(GameObject next) => new(next);

        public bool TryGetHasChild(out bool hasChild) => _transform.TryGetHasChild(out hasChild);

        public bool TryGetChildCount(out int count) => _transform.TryGetChildCount(out count);

        public bool TryGetParent(out GameObject parent) => Pick(_transform.TryGetParent(out var t), t, out parent);

        public bool TryGetNextChild(out GameObject child) => Pick(_transform.TryGetNextChild(out var t), t, out child);

        public bool TryGetNextSibling(out GameObject next) => Pick(_transform.TryGetNextSibling(out var t), t, out next);

        public bool TryGetPreviousSibling(out GameObject previous) => Pick(_transform.TryGetPreviousSibling(out var t), t, out previous);

        private static bool Pick(bool found, Transform transform, out GameObject gameObject)
        {
            gameObject = found ? transform.gameObject : null;
            return found;
        }

        public void Dispose()
        {
        }
    }
}
