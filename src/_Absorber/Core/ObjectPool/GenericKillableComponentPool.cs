/*
 * Pools GameObjects whose prefab carries IKillableComponent scripts, and can tie pooled clones to
 * an IKillable owner so that they return to the pool when that owner is killed. Get runs the
 * clones' KillableAwake hooks at once and their KillableStart hooks after a yield. Release drops
 * the object from every owner's set, returns it to the base pool and then calls the destroy hook.
 * Two dictionaries share one key per owner: its live clones, and the handler subscribed to its
 * OnKill. Owner_OnKill uses both to release everything the owner holds and to unsubscribe.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Sirenix.Utilities;
using UnityEngine;
using ZLogger;

namespace _Absorber.Core.ObjectPool
{
    [AbsLog]
    [Obsolete]
    public partial class GenericKillableComponentPool : MonoBehaviourPool
    {
        /// <summary>
        /// Maps each owner to the clones handed out for it. Because a HashSet ignores duplicates, a
        /// clone is listed at most once per owner.
        /// </summary>
        private readonly Dictionary<IKillable, HashSet<GameObject>> _killableToComponentLookup = new();
        /// <summary>
        /// Keeps the exact delegate instance that was added to OnKill, so that the same instance
        /// can be removed later.
        /// </summary>
        private readonly Dictionary<IKillable, IKillable.KillHandler> _killableToDelegateMap = new();

        public GenericKillableComponentPool(int initialSize, GameObject prefab, Transform parent = null, 
            string objectName = "Pool Object", bool hideInactiveObjects = true, bool hideActiveObjects = false)
            : base(initialSize, prefab, parent, objectName, hideInactiveObjects, hideActiveObjects)
        {
            // This check runs after the base constructor, so it only decides whether construction
            // succeeds. A prefab with no IKillableComponent logs an error and throws.
            if (prefab.GetComponent<IKillableComponent>() != null) return;
            Logger.ZLogError($"Prefab {prefab.name} does not contain a script of type {typeof(IKillableComponent)}");
            throw new ArgumentException();
        }
        
        public override void Release(GameObject obj)
        {
            if (HideInactiveObjects)
                obj.hideFlags = HideFlags.HideAndDontSave;
            
            obj.transform.parent = null;
            // Scans every owner's set, so a clone that a caller releases directly is also dropped
            // from its owner's tracking. The cost grows with the number of owners.
            foreach (var set in _killableToComponentLookup.Values)
                set.Remove(obj);
            base.Release(obj);

            // The destroy hooks run only after the object is back in the base pool.
            obj.GetComponents<IKillableComponent>().ForEach(x => x.KillableDestroy());
        }

        public override GameObject Get()
        {
            var clone = base.Get();
            // Fire-and-forget: the clone is returned to the caller before KillableStart has run.
            KillableComponentInit(clone.GetComponents<IKillableComponent>()).Forget();
            return clone;
        }

        public virtual GameObject GetWithReleaseOnKill(IKillable owner)
        {
            if (owner == null)
            {
                Logger.ZLogError($"Attempted to get a killable with a null owner!");
                throw new ArgumentNullException();
            }

            var comp = Get();

            // Only the first clone for an owner subscribes a handler and creates its set; later
            // calls just add to that set. For example, three calls with the same owner give one
            // subscription and a set of three clones.
            if (!_killableToComponentLookup.TryGetValue(owner, out _))
            {
                IKillable.KillHandler handler = Owner_OnKill;
                owner.OnKill += handler;
                _killableToDelegateMap[owner] = handler;
                _killableToComponentLookup[owner] = new HashSet<GameObject>();   
            }
            
            _killableToComponentLookup[owner].Add(comp);
            return comp;
        }

        private static async UniTaskVoid KillableComponentInit(IKillableComponent[] components)
        {
            foreach (var i in components)
                i.KillableAwake();

            // Every component's Awake hook runs before any Start hook, and the Start hooks are
            // deferred to the LastUpdate point of the player loop.
            await UniTask.Yield(PlayerLoopTiming.LastUpdate);

            foreach (var i in components)
                i.KillableStart();
        }

        private void Owner_OnKill(IKillable owner)
        {
            if (!_killableToComponentLookup.TryGetValue(owner, out var components))
            {
                Logger.ZLogError($"{owner}'s pools where already killed!");
                return;
            }
            // The owner is removed before anything is released, so Release's scan of the remaining
            // sets never touches the set being enumerated below.
            _killableToComponentLookup.Remove(owner);
            
            foreach (var comp in components) 
                Release(comp);
            
            _killableToDelegateMap.Remove(owner, out var handler);
            owner.OnKill -= handler;
        }
    }
}
