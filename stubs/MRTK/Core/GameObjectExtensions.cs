// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.GameObjectExtensions: get a component, adding it when missing.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit
{
    public static class GameObjectExtensions
    {
        public static T EnsureComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }
    }
}
