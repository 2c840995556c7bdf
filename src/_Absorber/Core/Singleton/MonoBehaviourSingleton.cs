using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Session;
using UnityEngine;
using ZLogger;

namespace _Absorber.Core.Singleton
{
    /// <summary>Use it to add singleton behaviour to your monobehaviours
    /// To access the current instance of the behaviour that is attached to a prefab, call 'Instance' e.g. MyBehaviour.Instance.
    /// To create a singleton from a game object that is in the scene, call 'BuildInstance'.
    ///
    /// The subscript objects look for a instance of the class in the award tree.
    /// Unlike the ScriptableObject equivalent you can't call BuildInstance from 'Awake'. The Instance must be called from a later point in the
    /// life-cycle of the application like 'Start'.</summary>
    [AbsLog]
    public partial class MonoBehaviourSingleton<T> : SerializedMonoBehaviour where T : SerializedMonoBehaviour
    {
        /// <summary>
        /// One static field per closed generic type, so each T has its own instance.
        /// </summary>
        private static T _instance;

        public static bool IsBuilt => _instance != null;


        /// <summary>
        /// Polls every frame until an instance is assigned; never completes if none appears.
        /// </summary>
        public static UniTask UntilReadyAsync()
        {
            return UniTask.WaitUntil(() => IsBuilt);
        }
        
        public virtual void Awake()
        {
            if (_instance == null)
            {
                // The first object to wake claims the slot.
                _instance = this as T;
                return;
            }

            if (this != _instance)
            {
                // In play mode a later duplicate removes its whole game object.
                if (Application.isPlaying)
                {
                    Logger.Debug(this, $"Destroying duplicate singleton {name} {typeof(T)}");
                    Destroy(gameObject);
                }
                else
                {
                    // Outside play mode the newest object takes over, so edit-time tools see the
                    // latest one.
                    if (Application.isEditor)
                        _instance = this as T;
                }
            }
        }

        /// <summary>
        /// Lazily finds or creates the instance; returns null outside play mode.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                var objArr = FindSingletonObjects();
                // Session components are never auto-created; with none in the scene this yields
                // null.
                var isISession = typeof(T).GetInterfaces().Contains<System.Type>(typeof(ISessionComponent));

                SetupSingletonGameObject(objArr, isISession);

                return _instance;
            }
        }

        /// <summary>
        /// Like Instance but always creates a hidden object when none is found, session component
        /// or not.
        /// </summary>
        public static T BuildInstance 
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                var objArr = FindSingletonObjects();

                SetupSingletonGameObject(objArr, false);

                return _instance;
            }
        }

        private static T[] FindSingletonObjects()
        {
            if (!Application.isPlaying)
            {
                return null;
            }

            // Unordered search, so with several in the scene which one wins is arbitrary.
            var objArr = FindObjectsByType(typeof(T), FindObjectsSortMode.None) as T[];
            if (objArr != null && objArr.Length > 1)
            {
                // Only logged; the first found is still used.
                Logger.Error(objArr[1], "There is more than one " + typeof(T).Name + " in the scene.");
            }
            return objArr;
        }

        private static void SetupSingletonGameObject(IReadOnlyList<T> objArr, bool isISession)
        {
            if (objArr == null)
            {
                return;
            }

            if (objArr.Count == 0 && !isISession)
            {
                // Hidden and not saved, so the created object never shows in the hierarchy or
                // scene file.
                _instance = new GameObject { hideFlags = HideFlags.HideAndDontSave }.AddComponent<T>();
            }
            else if (objArr.Count != 0)
            {
                _instance = objArr[0];
            }
        }
    }
}
