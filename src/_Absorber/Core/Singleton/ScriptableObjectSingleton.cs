using Microsoft.Extensions.Logging;
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using _Absorber.Core.Extensions.Logging;
using ZLogger;
using Object = UnityEngine.Object;

namespace _Absorber.Core.Singleton
{
    /// <summary> Use it to add singleton behaviour to your scriptable objects
    /// To access the current instance of the asset, call 'Instance' e.g. AbsorberRuntimeSettings.Instance.
    /// The subscript objects look for a instance of the class in the resources folder.
    ///
    /// Built in scriptable objects can't register as singletons, because 'Start' in the monobehaviour 
    /// life cycle is called before 'OnEnable' for ScriptableObjectSingleton. For a in build scriptable
    /// object use as scriptable object resource and instance via AssetDatabase.</summary>
    [AbsLog]
    public partial class ScriptableObjectSingleton<T> : SerializedScriptableObject where T : SerializedScriptableObject
    {
        /// <summary>
        /// One static field per T.
        /// </summary>
        private static T _instance;
        
        public virtual void OnEnable()
        {
            // A second copy is destroyed only if it is not the Resources asset, so the Resources
            // asset always takes the slot.
            if(_instance != null && this != _instance)
            {
                if (this != Resources.Load(typeof(T).Name) as T)
                {
                    DestroyImmediate(this);
                    return;
                }
            }

            // Otherwise the most recently enabled copy becomes the instance.
            _instance = this as T;
        }

        public virtual void OnDisable()
        {
        }

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Loads by type name from Resources; null when no asset is named that way.
                    _instance = Resources.Load(typeof(T).Name) as T;
                }
                return _instance;
            }
        }

        /// <summary>
        /// Forces this object into the slot, replacing any existing instance without checks.
        /// </summary>
        public void SetAsSingleton()
        {
            _instance = this as T;
        }
        
        /// <summary>
        /// Only logs; subclasses add the actual cleanup.
        /// </summary>
        protected virtual void CleanObject()
        {
            if (_instance != null)
            {
                var logger = Logger;
                logger.ZLogDebug($"Clean Object called for {_instance.name}");
            }
        }
    }
}
