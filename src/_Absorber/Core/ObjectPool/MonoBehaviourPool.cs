using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ZLogger;

namespace _Absorber.Core.ObjectPool
{
    /// <summary>
    /// Base for all MonoBehaviour-based pools
    /// Inherit from this to create pools for specific MonoBehaviour types
    /// </summary>
    [AbsLog]
    public partial class MonoBehaviourPool : ObjectPool<GameObject>
    {
        /// <summary>
        /// The prefab used to create objects for the pool
        /// </summary>
        private readonly GameObject _prefab;

        /// <summary>
        /// The parent to store objects while they are in the pool
        /// </summary>
        private readonly Transform _parent;

        /// <summary>
        /// Whether objects are created from a prefab
        /// </summary>
        private readonly bool _isUsingPrefab;

        /// <summary>
        /// Hide objects from the hierarchy while they are in the pool
        /// </summary>
        protected bool HideInactiveObjects;

        /// <summary>
        /// Hide objects from the hierarchy while they are in use
        /// </summary>
        protected bool HideActiveObjects;

        /// <summary>
        /// The name given to every object of this pool
        /// </summary>
        protected string ObjectName;

        /// <summary>
        /// Create a MonoBehaviourPool without creating a new prefab
        /// </summary>
        /// <param name="initialSize">How many objects should the pool init with?</param>
        /// <param name="hideObjects"></param>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        public MonoBehaviourPool(int initialSize = 0, bool hideObjects = true, Transform parent = null,
            string name = "Pool Object"): base(initialSize)
        {
            // Without a prefab, InstantiateObject calls new GameObject(), so _parent is stored
            // here but never applied to the created objects.
            _isUsingPrefab = false;
            _parent = parent;
            
            //A label
            ObjectName = name;
            
            for (var i = 0; i < initialSize; i++)
            {
                var obj = InstantiateObject();
                if (obj == null) continue;
                //Label every object based on what object is expected
                obj.name = name;
                //Then hide objects if specified
                if (hideObjects) {
                    // The hide flags on the two fields are set only from inside the loop, so with
                    // an initialSize of 0 both stay false even when hideObjects is true.
                    obj.hideFlags |= HideFlags.HideAndDontSave;
                    HideInactiveObjects = true;
                    HideActiveObjects = true;
                }
                obj.SetActive(false);
                Pool.Add(obj);
            }
        }

        /// <summary>
        /// Create a MonoBehaviourPool by providing a prefab to create/store objects in the pool
        /// </summary>
        /// <param name="initialSize">How many objects should the pool init with?</param>
        /// <param name="prefab">A raw prefab to reference</param>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <param name="hideInactive"></param>
        /// <param name="hideActive"></param>
        public MonoBehaviourPool(int initialSize, GameObject prefab, Transform parent = null,
            string name = "Pool Object", bool hideInactive = true, bool hideActive = false) : base(initialSize)
        {
            // This flag picks Instantiate over new GameObject() in InstantiateObject, so it must
            // be set before the loop below runs.
            _isUsingPrefab = true;
            ObjectName = name;
            _prefab = prefab;
            _parent = parent;
            HideInactiveObjects = hideInactive;
            HideActiveObjects = hideActive;

            for (var i = 0; i < initialSize; i++)
            {
                var obj = InstantiateObject();
                
                //If object is null then the prefab is likely invalid
                if (obj == null) continue;
                
                //Label every object based on what object is expected
                obj.name = ObjectName;
                //Then hide objects if specified
                if (HideInactiveObjects)
                {
                    obj.hideFlags |= HideFlags.HideAndDontSave; //Combination for complete hiding from the hierarchy
                }

                // Pooled objects start inactive, and Get() re-enables them.
                obj.SetActive(false);
                Pool.Add(obj);
            }
        }

        /// <summary>
        /// Used when the pool needs to grow in size
        /// </summary>
        /// <returns>Returns a new object to store in the pool</returns>
        protected override GameObject CreateNewObject()
        {
            // Growth objects go through the same naming, hiding and deactivation as the initial
            // batch, so new and preloaded objects look the same.
            var obj = InstantiateObject();

            //If object is null then the prefab is likely invalid
            if (obj == null) return null;
                
            //Label every object based on what object is expected
            obj.name = ObjectName;
            //Then hide objects if specified
            if (HideInactiveObjects)
            {
                obj.hideFlags |= HideFlags.HideAndDontSave; //Combination for complete hiding from the hierarchy
            }

            obj.SetActive(false);
            return obj;
        }

        /// <summary>
        /// General method for fetching the object
        /// </summary>
        /// <returns></returns>
        protected GameObject InstantiateObject()
        {
            // Instantiate with a parent puts the copy under _parent; new GameObject() always goes
            // to the scene root.
            var obj = _isUsingPrefab ? 
                Object.Instantiate(_prefab, _parent) : //Creating an object with a prefab is highly recommended 
                new GameObject(); //Quick creation but the name and hierarchy organisation needs to be set by the user
            
            if (obj != null)
            {
                obj.name = ObjectName;
                return obj;
            }
            // Callers treat a null return as "skip this object", as the constructor loops do, and
            // the base Get() logs and returns null for it.
            Logger.ZLogError($"Failed to instantiate GameObject.");
            return null;
        }
        
        /// <summary>
        /// Fetch an object from the pool
        /// </summary>
        /// <returns></returns>
        public override GameObject? Get()
        {
            var obj = base.Get();
            // A null from the base pool passes straight through, so callers of Get() must check
            // for null.
            if (obj == null) return obj;
            
            //re-enable the GameObject, it may be hidden
            obj.SetActive(true);
            // Get() always resets the position to the origin, which undoes the off-screen parking
            // done in Release.
            obj.transform.position = Vector3.zero;
            //and hide from hierarchy if specified
            obj.hideFlags = HideActiveObjects ? HideFlags.HideAndDontSave : HideFlags.None;
            return obj;
        }

        /// <summary>
        /// Put an object back into the pool
        /// </summary>
        /// <param name="obj">The object to release</param>
        public override void Release(GameObject obj)
        {
            //Check if the object is actually null
            if (obj is null)
            {
                // "is null" bypasses Unity's overloaded ==, so this branch catches only real null
                // references.
                Logger.ZLogWarning($"A null (True Null) object was returned to the pool.");
                return;
            }
            
            //If destroyed, see what/who/which object is removing the pool object
            if (obj == null)
            {
                // Unity's == reports a destroyed object as null, so this branch catches objects
                // that were destroyed while in use and removes them from the in-use map.
                Logger.ZLogWarning($"A Destroyed object was returned to the pool. Check what destroyed an object from the {ObjectName} pool");
                UsedObjects.Remove(obj);
                return;
            }
            
            //Only release objects in use
            if (!UsedObjects.ContainsKey(obj)) return;
            //re-hide the GameObject
            obj.hideFlags = HideInactiveObjects ? HideFlags.HideAndDontSave : HideFlags.None;
            // Release fires only for objects in UsedObjects, which also makes repeat releases a
            // no-op here; they still run the hiding below, though, and a second one queues another
            // ReleaseAsync.
            obj.name = ObjectName; //rename to the pool name if modified while in use
            obj.SetActive(false);
            //Move away for the next time this object is used
            obj.transform.position = Vector3.one * 1000;
            //Reset transform
            if (_prefab != null)
            {
                // Scale and rotation are reset only for prefab pools, because plain new
                // GameObject() objects have no template to copy from.
                obj.transform.localScale = _prefab.transform.localScale;
                obj.transform.localRotation = _prefab.transform.localRotation;
            }
            //Call the release logic a frame later (so we don't mess up the currently iterating pool)
            //The action added to the released action will wait a frame before removing the release flag and adding the object back to the pool
            ReleaseAsync(obj).Forget();
        }

        /// <summary>
        /// Waiting a frame before the base Release means the object reaches the inactive list, and
        /// can be handed out again, only on the next frame; until then it stays marked as in use.
        /// </summary>
        private async UniTaskVoid ReleaseAsync(GameObject? obj)
        {
            //Wait a frame
            await UniTask.NextFrame();
            //Add back to pool
            base.Release(obj);
        }

        /// <summary>
        /// Destroy this object from memory properly
        /// </summary>
        protected override void RemoveObject(GameObject obj)
        {
            // The base call runs first so that IDisposable cleanup happens before the GameObject
            // is destroyed.
            base.RemoveObject(obj);
            //Basically try to delete the object as quickly as possible, otherwise the unity side may catch up and the memory shown in profiler will increase massively
            try
            {
                Object.DestroyImmediate(obj);
            }
            catch (System.Exception e)
            {
                //We dont care that this could have failed because it is being closed, this can cause issues otherwise, thanks
                if (!Application.isPlaying) return;
                // Failures are logged only in play mode; outside play mode, such as at editor
                // shutdown, they are swallowed.
                Logger.ZLogWarning($"{e}");
            }
        }
    }
}
