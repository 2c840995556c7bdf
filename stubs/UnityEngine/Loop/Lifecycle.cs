// Stand-in for Unity's script life cycle (engine internals): Awake/OnEnable/Start/OnDisable/OnDestroy as objects are added, activated and destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly Dictionary<Type, int> s_Order = new Dictionary<Type, int>();
        static bool s_OrderDirty;
        static MonoBehaviour[] s_Snapshot = Array.Empty<MonoBehaviour>();

        internal static int ExecutionOrder(Type t)
        {
            lock (s_Order)
            {
                if (!s_Order.TryGetValue(t, out int order))
                {
                    // Only a [DefaultExecutionOrder] attribute on the type or a base class sets
                    // the order here, and any other type gets 0. Unity also applies the order set
                    // for a script in the project's Script Execution Order settings.
                    var attr = t.GetCustomAttribute<DefaultExecutionOrder>(true);
                    order = attr?.order ?? 0;
                    s_Order[t] = order;
                }
                return order;
            }
        }

        // Locked: a script's work resumed on a pool thread may create or destroy a behaviour while a frame takes the snapshot.
        static void Register(MonoBehaviour mb)
        {
            lock (s_Behaviours)
            {
                s_Behaviours.Add(mb);
                s_OrderDirty = true;
            }
        }

        static void Unregister(MonoBehaviour mb)
        {
            lock (s_Behaviours)
                if (s_Behaviours.Remove(mb)) s_OrderDirty = true;
            s_StartQueue.Remove(mb);
        }

        internal static MonoBehaviour[] Behaviours()
        {
            lock (s_Behaviours)
            {
                if (s_OrderDirty)
                {
                    s_Snapshot = s_Behaviours.Select((b, i) => (b, i))
                        .OrderBy(x => ExecutionOrder(x.b.GetType())).ThenBy(x => x.i)
                        .Select(x => x.b).ToArray();
                    s_OrderDirty = false;
                }
                return s_Snapshot;
            }
        }

        static bool IsLive(GameObject go) => go != null && !go.m_Destroyed && !go.IsPrefabAsset && go.activeInHierarchy;

        /// <summary>While a scene is being built, Awake/OnEnable wait until all its objects exist (as when Unity loads a scene).</summary>
        static int s_Suspended;

        internal static void Suspend() => s_Suspended++;

        internal static void Resume(System.Collections.Generic.IEnumerable<GameObject> roots)
        {
            if (--s_Suspended > 0) return;
            foreach (var root in roots.ToArray())
                if (IsLive(root)) ActiveInHierarchyChanged(root, true);
        }

        // ---- creation and activation ----

        internal static void ComponentAdded(Component c)
        {
            if (s_Suspended > 0) return;
            if (c is MonoBehaviour mb && IsLive(c.gameObject))
                ActivateBehaviour(mb);
        }

        static void ActivateBehaviour(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Register(mb);
                Messages.Call(mb, "Awake");
            }
            if (mb.m_Destroyed || !IsLive(mb.gameObject)) return;
            if (mb.m_Enabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                Messages.CallMaybeCoroutine(mb, "OnEnable");
                QueueStart(mb);
            }
        }

        static void QueueStart(MonoBehaviour mb)
        {
            if (mb.m_Started || mb.m_StartQueued) return;
            mb.m_StartQueued = true;
            s_StartQueue.Add(mb);
        }

        internal static void ActiveInHierarchyChanged(GameObject root, bool nowActive)
        {
            if (root.IsPrefabAsset) return;
            if (nowActive && s_Suspended > 0) return;
            var all = root.SelfAndDescendants(true).ToArray();
            if (nowActive)
            {
                foreach (var go in all)
                {
                    if (!IsLive(go)) continue;
                    foreach (var c in go.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb) ActivateBehaviour(mb);
                        if (!IsLive(go)) break;
                    }
                }
            }
            else
            {
                foreach (var go in all)
                    foreach (var c in go.m_Components.ToArray())
                        if (c is MonoBehaviour mb) DeactivateBehaviour(mb, true);
            }
        }

        /// <summary>Disables every live behaviour (OnDisable), as a player that shuts down does before it destroys any.</summary>
        internal static void DisableAll()
        {
            foreach (var mb in Behaviours())
                if (!mb.m_Destroyed) DeactivateBehaviour(mb, true);
        }

        static void DeactivateBehaviour(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Messages.Call(mb, "OnDisable");
            }
            if (stopCoroutines) mb.StopAllCoroutines();
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_Destroyed || !IsLive(mb.gameObject)) return;
            if (mb.m_Enabled) ActivateBehaviour(mb);
            else DeactivateBehaviour(mb, false);
        }

        internal static void ParentChanged(Transform t)
        {
            foreach (var go in t.gameObject.SelfAndDescendants(true).ToArray())
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                        Messages.Call(mb, "OnTransformParentChanged");
            if (t.parent != null)
                foreach (var c in t.parent.gameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                        Messages.Call(mb, "OnTransformChildrenChanged");
        }

        internal static void ChildrenOrderChanged(Transform t)
        {
            if (t.parent == null) return;
            foreach (var c in t.parent.gameObject.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                    Messages.Call(mb, "OnTransformChildrenChanged");
        }

        internal static void ScriptableObjectCreated(ScriptableObject so)
        {
            Messages.Call(so, "Awake");
            if (!so.m_Destroyed) Messages.Call(so, "OnEnable");
        }

        // ---- Start ----

        internal static void RunPendingStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                var batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (var mb in batch.OrderBy(b => ExecutionOrder(b.GetType())))
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Started || mb.m_Destroyed) continue;
                    if (!mb.isActiveAndEnabled)
                        continue; // Start waits until the behaviour is enabled again (queued again by OnEnable)
                    mb.m_Started = true;
                    Messages.CallMaybeCoroutine(mb, "Start");
                }
            }
        }

        // ---- per-frame messages ----

        internal static void CallAll(string message)
        {
            foreach (var mb in Behaviours())
            {
                if (!mb.m_Started || mb.m_Destroyed || !mb.m_Enabled || !mb.m_OnEnableCalled) continue;
                var m = Messages.Find(mb.GetType(), message);
                if (m != null) Messages.Invoke(m, mb, null);
            }
        }

        internal static void BroadcastToAll(string message, object arg)
        {
            foreach (var mb in Behaviours())
            {
                if (mb.m_Destroyed || !mb.m_Awoken) continue;
                var m = Messages.Find(mb.GetType(), message);
                if (m != null) Messages.Invoke(m, mb, arg);
            }
        }

        // ---- destruction ----

        internal static void DestroyComponent(Component c)
        {
            var go = c.gameObject;
            if (c is MonoBehaviour mb) TearDownBehaviour(mb);
            go?.DetachComponent(c);
            c.MarkDestroyed();
        }

        static void TearDownBehaviour(MonoBehaviour mb)
        {
            DeactivateBehaviour(mb, true);
            if (mb.m_Awoken)
            {
                Messages.Call(mb, "OnDestroy");
            }
            mb.StopAllCoroutines();
            Invoker.Cancel(mb, null);
            Unregister(mb);
            mb.CancelDestroyToken();
        }

        internal static void DestroyGameObject(GameObject root)
        {
            var all = root.SelfAndDescendants(true).ToArray();
            foreach (var go in all)
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb) DeactivateBehaviour(mb, true);
            foreach (var go in all)
            {
                foreach (var c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb) TearDownBehaviour(mb);
                    c.MarkDestroyed();
                }
            }
            root.transform.RemoveFromParentForDestroy();
            foreach (var go in all)
            {
                go.m_Scene.RemoveRoot(go);
                go.MarkDestroyed();
            }
            if (root.transform.parent == null) { }
        }

        internal static void Reset()
        {
            s_Suspended = 0;
            lock (s_Behaviours) s_Behaviours.Clear();
            s_StartQueue.Clear();
            s_Snapshot = Array.Empty<MonoBehaviour>();
            s_OrderDirty = false;
        }
    }
}
