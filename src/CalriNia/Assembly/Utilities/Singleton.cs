using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CalriNia.Assembly.Utilities
{
    /// <summary>
    /// Inherit from this base class to create a singleton.
    /// </summary>
    /// <typeparam name="T"> Needs to be a <see cref="MonoBehaviour"/>! </typeparam>
    /// <remarks>
    /// Warning: Awake is called when the script instance is being loaded and this happens before the first scene is loaded!
    /// So Awake is called before the first scene is loaded and not when the scene transitions!
    /// </remarks>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static volatile T _instance = null;
        private static readonly object _lock = new object();
        private static bool _applicationIsClosing = false;

        public static T Instance
        {
            get
            {
                // After the registered instance has been destroyed this always returns null and
                // never creates a replacement, since the flag is never reset.
                if (_applicationIsClosing)
                {
                    return null;
                }

                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = FindObjectOfType(typeof(T)) as T;

                        // With duplicates in the scene, the first one found is kept and returned,
                        // and only an error is logged.
                        if (FindObjectsOfType(typeof(T)).Length > 1)
                        {
                            Debug.LogError($"[Singleton] There is more than one Instance of Type {typeof(T)} in the current Scene!");

                            return _instance;
                        }

                        if (_instance == null)
                        {
                            // Fallback when none exists: a new root object is created and persists
                            // across scene loads.
                            GameObject go = new GameObject();
                            _instance = go.AddComponent<T>();
                            go.name = typeof(T).ToString();

                            DontDestroyOnLoad(go);
                            Debug.LogWarning($"[Singleton] An Instance of {typeof(T)} is trying to be accessed by a Script but is not yet initialized! A new Instance was created..", go);
                        }
                    }
                }

                return _instance;
            }
        }

        protected virtual void Awake()
        {
            // `_instance == this` covers the case where the getter already found this object
            // before its Awake ran.
            if (_instance == null || _instance == this)
            {
                _instance = GetComponent<T>();

                //setting this instance to "DontDestroyOnLoad" if there is not a parent-object, it needs to be on root-level, since the method doesn't work on child-objects!
                if (gameObject.transform == gameObject.transform.root)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }
            else
            {
                Debug.LogWarning($"Destroying Instance of Singleton since there is already an Instance!", this.gameObject);
                // Pauses the editor so that a duplicate is noticed before it is destroyed.
                Debug.Break();
                Destroy(gameObject);
            }
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                // Only the registered instance sets the flag, so destroying a rejected duplicate
                // does not block Instance.
                _applicationIsClosing = true;
            }
        }
    }
}
