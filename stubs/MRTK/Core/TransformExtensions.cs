// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.TransformExtensions: walk a transform and all its descendants.
using System.Collections.Generic;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit
{
    /// <summary>
    /// Yields the root and then its descendants depth-first, unlike MRTK, which walks them
    /// breadth-first.
    /// </summary>
    public static class TransformExtensions
    {
        public static IEnumerable<Transform> EnumerateHierarchy(this Transform root)
        {
            var stack = new Stack<Transform>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                Transform current = stack.Pop();
                yield return current;
                for (int i = current.childCount - 1; i >= 0; i--)
                {
                    stack.Push(current.GetChild(i));
                }
            }
        }
    }
}
