// Stand-in for RockVR Video Capture's RockVR.Common.Singleton<T> (video capture plug-in): the component singleton its controllers derive from.
using UnityEngine;

namespace RockVR.Common
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        /// <summary>The live instance, found in the scene the first time it is asked for.</summary>
        public static T instance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<T>();
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null) _instance = this as T;
        }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(_instance, this)) _instance = null;
        }
    }
}
