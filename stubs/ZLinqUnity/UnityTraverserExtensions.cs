// Stand-in for ZLinq.Unity's traverser extensions (LINQ to Tree over the scene graph): the axes and component filter the callers use.
using System.Collections.Generic;
using UnityEngine;
using ZLinq.Traversables;

namespace ZLinq
{
    public static class TransformTraverserExtensions
    {
        public static TransformTraverser AsTraverser(this Transform origin) => new(origin);

        public static ValueEnumerable<Descendants<TransformTraverser, Transform>, Transform> DescendantsAndSelf(this Transform origin) =>
            origin.AsTraverser().DescendantsAndSelf<TransformTraverser, Transform>();
    }

    public static class GameObjectTraverserExtensions
    {
        public static GameObjectTraverser AsTraverser(this GameObject origin) => new(origin);

        public static ValueEnumerable<Descendants<GameObjectTraverser, GameObject>, GameObject> DescendantsAndSelf(this GameObject origin) =>
            origin.AsTraverser().DescendantsAndSelf<GameObjectTraverser, GameObject>();

        /// <summary>
        /// The components of type TComponent on the walked GameObjects (GetComponent per object,
        /// objects without one are skipped).
        /// </summary>
        public static IEnumerable<TComponent> OfComponent<TComponent>(
            this ValueEnumerable<Descendants<GameObjectTraverser, GameObject>, GameObject> source)
            where TComponent : Component
        {
            var found = new List<TComponent>();
            foreach (var gameObject in source)
            {
                if (gameObject.TryGetComponent(out TComponent component))
                    found.Add(component);
            }

            return found;
        }
    }
}
