// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.GameObjectExtensions (MRTK core): EnsureComponent returns the GameObject's component of that type, adding one when missing.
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
