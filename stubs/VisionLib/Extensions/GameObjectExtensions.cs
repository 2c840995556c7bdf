// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.Extensions component helpers (model tracking SDK): get a component or add it.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core.Extensions
{
    public static class GameObjectExtensions
    {
        public static T EnsureComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static T EnsureComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.EnsureComponent<T>();
        }
    }
}
