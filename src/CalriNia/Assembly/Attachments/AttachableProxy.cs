/*
 * Keeps one helper GameObject per Attachable that follows the Attachable through a
 * ParentConstraint, registered in the static Proxies table under the Attachable's UniqueID.
 * AddToProxyInstance reuses a registered proxy or has CreateProxyInstance build one, hands it to
 * the Attachable, and only then activates the constraint with StartProxy. Disposal runs when an
 * AppManager reset covers the proxy's object, or when the component is disabled. It stops the
 * constraint, unregisters the proxy, moves any children out and then destroys the helper object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Utilities;

using UnityEngine;
using UnityEngine.Animations;

namespace CalriNia.Assembly.Attachments
{
    public class AttachableProxy : MonoBehaviour, IDisposable
    {
        /// <summary>
        /// Set at the start of Dispose; later Dispose calls and OnDisable check it so teardown is
        /// not started twice.
        /// </summary>
        protected bool _isBeingDestroyed;
        /// <summary>
        /// Created in CreateProxyInstance with the target Attachable as its single source; null
        /// means the proxy was never set up, which StartProxy reports and IsSyncing treats as not
        /// syncing.
        /// </summary>
        protected ParentConstraint _parentConstraint;
        [field: SerializeField]
        public Guid Id { get; private set; }
        [field: SerializeField]
        public Attachable TargetAttachable { get; private set; }
        #region Properties
        /// <summary>
        /// Shared by every proxy type and keyed by the UniqueID of the followed Attachable, so each
        /// Attachable maps to at most one proxy. Entries are added in CreateProxyInstance and
        /// removed in Dispose.
        /// </summary>
        public static SortedDictionary<Guid, AttachableProxy> Proxies { get; private set; } = new();
        /// <summary>
        /// True only after StartProxy has run and before Dispose switches the constraint off.
        /// </summary>
        public bool IsSyncing => _parentConstraint != null && _parentConstraint.constraintActive;
        #endregion Properties

        #region Methods
        /// <summary>
        /// The Attachable's Proxy is set before StartProxy, so the constraint starts following only
        /// once that link exists. A proxy that was already registered is not started again.
        /// </summary>
        public static void AddToProxyInstance(ref Attachable referenceAttachable)
        {
            bool isNewProxy = false;
            if (Proxies is null || !Proxies.TryGetValue(referenceAttachable.UniqueID, out var proxy))
            {
                proxy = CreateProxyInstance<AttachableProxy>(referenceAttachable);

                Debug.Log($"Created a new Transform Proxy for the Attachable <i>\"{referenceAttachable}\"</i>", proxy.gameObject);
                isNewProxy = true;
            }
            referenceAttachable.Proxy = proxy;
            if (isNewProxy)
            {
                proxy.StartProxy();
            }
        }
        /// <summary>
        /// Unlike AddToProxyInstance this never creates a proxy; proxy is null when false is
        /// returned.
        /// </summary>
        public static bool DoesExistForAttachable(Attachable checkAttachable, out AttachableProxy proxy)
        {
            proxy = null;
            return Proxies.TryGetValue(checkAttachable.UniqueID, out proxy);
        }
        /// <summary>
        /// Builds the helper at the Attachable's world pose, registers it and adds a
        /// ParentConstraint sourced on the Attachable, leaving activation to StartProxy.
        /// Proxies.Add throws for a UniqueID already present, so callers check the table first.
        /// </summary>
        protected static AttachableProxy CreateProxyInstance<T>(Attachable rootAttachable) where T : AttachableProxy
        {
            Transform originalTransform = rootAttachable.transform;
            var proxyObject = new GameObject("ProxyHelper_" + rootAttachable.name);
            proxyObject.transform.SetPositionAndRotation(originalTransform.position, originalTransform.rotation);

            var parentTransform = originalTransform;
            // Walks up while the current transform has an Attachable and no AssemblyRoot. For
            // AssemblyRoot > A > B, with A and B Attachables and B the target, the walk visits B
            // and A and stops at the root, so the helper is parented under the AssemblyRoot. If A
            // had no Attachable, it would stop at A.
            while (parentTransform != null && !parentTransform.TryGetComponent(out AssemblyRoot _))
            {
                if (!parentTransform.TryGetComponent(out Attachable _))
                    break;
                parentTransform = parentTransform.parent;
            }
            // If the walk passes the top of the hierarchy, parentTransform is null and the helper
            // sits at the scene root.
            proxyObject.transform.SetParent(parentTransform);

            var instance = proxyObject.AddComponent<T>();
            instance.TargetAttachable = rootAttachable;
            instance.Id = rootAttachable.UniqueID;
            Proxies.Add(rootAttachable.UniqueID, instance);

            instance._parentConstraint = proxyObject.AddComponent<ParentConstraint>();

            var constraintSource = new ConstraintSource
            {
                sourceTransform = rootAttachable.transform,
                weight = 1f
            };
            instance._parentConstraint.AddSource(constraintSource);

            // Removed again in AppManager_ResetInitialized just before disposing.
            Singleton<AppManager>.Instance.ResetInitialized += instance.AppManager_ResetInitialized;

            return instance;
        }
        private void AppManager_ResetInitialized(AssemblyImportData currentAssemblyData)
        {
            // this == null uses Unity's destroyed-object check, so a handler left on a destroyed
            // proxy returns early; proxies outside the current assembly stay subscribed and alive.
            if (this == null || gameObject == null || !currentAssemblyData.IsObjectPartOfCurrentAssembly(gameObject))
                return;

            Singleton<AppManager>.Instance.ResetInitialized -= AppManager_ResetInitialized;
            Dispose();
        }
        protected void StartProxy()
        {
            if (_parentConstraint != null)
            {
                _parentConstraint.constraintActive = true;
            }
            else
            {
                Debug.LogWarning("Proxy is already de-initialized..", gameObject);
            }
        }
        /// <summary>
        /// Moves every child to the proxy's own parent, always taking index 0 as the list shrinks.
        /// Returns false only when there were no children. After moving some, the count ends at
        /// zero and it returns true, so Dispose's loop yields a frame and calls again, and that
        /// call returns false.
        /// </summary>
        protected bool RemoveRemainingChildren()
        {
            int childCount = transform.childCount;
            if (childCount == 0)
                return false;

            while (childCount > 0)
            {
                var currentProxy = transform;
                var child = currentProxy.GetChild(0);
                child.SetParent(currentProxy.parent);

                childCount = transform.childCount;

                Debug.LogWarning("Removing a remaining Object from the Proxy..", child.gameObject);
            }

            return transform.childCount == childCount;
        }
        #region Unity Messages
        private void OnDisable()
        {
            // Disposes only while the GameObject still counts as active in the hierarchy and no
            // teardown is under way.
            if (gameObject.activeInHierarchy && _isBeingDestroyed == false)
            {
                Dispose();
            }
        }
        #endregion Unity Messages
        #endregion Methods
        #region IDisposable implementation
        /// <summary>
        /// async void, so callers cannot await it; the helper is destroyed only after one or more
        /// yielded frames.
        /// </summary>
        public virtual async void Dispose()
        {
            if (_isBeingDestroyed)
                return;
            _isBeingDestroyed = true;

            // Stops following before unregistering, so the helper no longer moves with the
            // Attachable during the wait below.
            _parentConstraint.constraintActive = false;

            // Once removed, a later AddToProxyInstance for the same Attachable builds a fresh
            // proxy.
            Proxies.Remove(Id);
            Debug.Log($"Stopped Proxy <i>\"{name}\"</i>", gameObject);

            try
            {
                // Children are moved out first so Destroy below does not take them with the
                // helper.
                while (RemoveRemainingChildren())
                {
                    await Task.Yield();
                }
                // If the object was destroyed during the yields, there is nothing left to destroy.
                if (this.GetCancellationTokenOnDestroy().IsCancellationRequested)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                // Cancellation ends disposal without destroying; any other exception is logged and
                // destruction still goes ahead.
                if (e is OperationCanceledException)
                {
                    Debug.Log("Awaiting the removal of remaining children was cancelled via Cancellation Token..", gameObject);
                    return;
                }
                Debug.LogWarning("Awaiting the removal of remaining children failed:\n" + e.AggregateMessages(), gameObject);
            }
            Debug.Log($"Destroying Empty & Uninitialized Proxy <i>\"{name}\"</i>", gameObject);
            Destroy(gameObject);
        }
        #endregion IDisposable implementation
    }
}
