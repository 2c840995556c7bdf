/*
 * Adds helpers to GameObject that fetch a component or add it when absent, and that test whether a
 * component is present.
 */
using UnityEngine;

namespace _Absorber.Core.Extensions.TransformUtility
{
    public static class GameObjectExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component != null)
            {
                return component;
            }

            // Detaching and activating make the object active in the hierarchy even under an
            // inactive parent, so the component is added to an active object; the parent and the
            // object's own active flag are restored afterwards.
            var oldParent = gameObject.transform.parent;
            gameObject.transform.SetParent(null);
            var oldSelfActive = gameObject.activeSelf;
            gameObject.SetActive(true);
            component = gameObject.AddComponent<T>();
            gameObject.SetActive(oldSelfActive);
            gameObject.transform.SetParent(oldParent);
            return component;
        }

        public static bool HasComponent<T>(this GameObject gameObject, bool includeChildren) where T : Component
        {
            // GetComponentInChildren also checks the object itself, and it skips inactive objects.
            if (includeChildren)
            {
                return gameObject.GetComponentInChildren<T>() != null;
            }

            return gameObject.GetComponent<T>() != null;
        }
    }
}
