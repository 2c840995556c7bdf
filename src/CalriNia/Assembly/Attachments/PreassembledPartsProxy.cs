/*
 * Extends the proxy so that one helper object, keyed by a root Attachable, carries several
 * pre-assembled Attachables as children, which then move with the root through the inherited
 * constraint. AddToPreassembledProxyInstanceAsync finds or creates that proxy and reparents the
 * part under it. It then awaits a ProximityTarget setup on the part, links the part and starts a
 * new proxy. Each part's Detached event returns it to its original parent. The proxy disposes
 * itself once no parts remain while syncing, and disposal waits for the list to empty before
 * destroying the helper.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Cysharp.Threading.Tasks;

using CalriNia.Assembly.Utilities;

using UnityEngine;

namespace CalriNia.Assembly.Attachments
{
    public class PreassembledPartsProxy : AttachableProxy
    {
        /// <summary>
        /// Keyed by each part's UniqueID, so each part is listed at most once; every change raises
        /// PreassembledPartsChanged.
        /// </summary>
        public SortedList<Guid, Attachable> PreAssembledAttachables { get; private set; } = new();

        public event Action PreassembledPartsChanged;

        #region Methods
        /// <summary>
        /// async void, so callers cannot await it; StartProxy for a new proxy runs only after the
        /// ProximityTarget setup finishes, so a new proxy does not follow the root until then.
        /// </summary>
        public static async void AddToPreassembledProxyInstanceAsync(Attachable preAssembledAttachable, Attachable rootAttachable)
        {
            var isNewProxy = false;

            // Looked up by the root's UniqueID, so all parts added for the same root share one
            // proxy.
            if (Proxies is null || !Proxies.TryGetValue(rootAttachable.UniqueID, out var proxy))
            {
                proxy = CreateProxyInstance<PreassembledPartsProxy>(rootAttachable);

                Debug.Log($"Created a new Transform Proxy for the Pre-assembled Attachable <i>\"{preAssembledAttachable}\"</i>", proxy.gameObject);
                isNewProxy = true;
            }
            // A plain AttachableProxy already registered for the root is left unchanged, and the
            // part is not added.
            if (proxy is not PreassembledPartsProxy partsProxy)
            {
                Debug.LogError("The Proxy for the given Guid is not suitable for Pre-assembled Parts..", proxy.gameObject);
                return;
            }

            partsProxy.AddAttachable(in preAssembledAttachable);
            await preAssembledAttachable.gameObject.AddComponent<ProximityTarget>().InitializeAsync(partsProxy, preAssembledAttachable);
            preAssembledAttachable.Proxy = partsProxy;

            if (isNewProxy)
            {
                partsProxy.StartProxy();
            }
        }
        #region PreAssembled Attachable Logic
        /// <summary>
        /// A part already listed is only warned about, so Detached is never subscribed twice.
        /// Reparenting under the proxy is what makes the part follow the root.
        /// </summary>
        private void AddAttachable(in Attachable attachable)
        {
            if (PreAssembledAttachables.TryGetValue(attachable.UniqueID, out _))
            {
                Debug.LogWarning($"The Attachable was already added to this Proxy:\n{attachable.name}", attachable.gameObject);
                return;
            }

            attachable.transform.SetParent(gameObject.transform);

            PreAssembledAttachables.Add(attachable.UniqueID, attachable);
            OnPreassembledPartsChanged();

            attachable.Detached += RemoveAttachable;
        }
        /// <summary>
        /// Parts without an OriginalParentTransform stay in the list. A removed part goes back
        /// under its original parent only if that parent's scene still has root objects; otherwise
        /// it keeps its current parent but is still dropped from the list.
        /// </summary>
        internal void RemoveAttachable(object sender, Attachable attachable)
        {
            if (_isBeingDestroyed)
                return;

            if (PreAssembledAttachables.TryGetValue(attachable.UniqueID, out _) && attachable.OriginalParentTransform != null)
            {
                PreAssembledAttachables.Remove(attachable.UniqueID);
                attachable.Detached -= RemoveAttachable;

                if (attachable != null && attachable.OriginalParentTransform != null && _isBeingDestroyed == false)
                    try
                    {
                        if (attachable.OriginalParentTransform != null && attachable.OriginalParentTransform.gameObject.scene.rootCount != 0)
                            attachable.transform.SetParent(attachable.OriginalParentTransform);
                        else
                            Debug.LogWarning("Cannot remove Attachable as it is currently being destroyed..");
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning($"Could not reparent <i>\"{attachable.name}\"</i>:\n{e.AggregateMessages()}", attachable.gameObject);
                    }

                OnPreassembledPartsChanged();
            }

            // Checked on every call, even when nothing was removed. IsSyncing is false once
            // disposal has switched the constraint off, so this does not start a second disposal.
            if (PreAssembledAttachables.Count == 0 && IsSyncing)
            {
                Dispose();
            }
        }
        private void OnPreassembledPartsChanged()
        {
            PreassembledPartsChanged?.Invoke();
        }

        #endregion PreAssembled Attachable Logic
        /// <summary>
        /// Scans every registered proxy in Guid order and returns the first pre-assembled proxy
        /// listing the part's UniqueID; proxy stays null when none does.
        /// </summary>
        public static bool IsManagedByProxy(Attachable attachable, out AttachableProxy proxy)
        {
            proxy = null;
            foreach (var item in Proxies)
            {
                if (item.Value is PreassembledPartsProxy && (item.Value as PreassembledPartsProxy).PreAssembledAttachables.TryGetValue(attachable.UniqueID, out _))
                {
                    proxy = item.Value;
                    return true;
                }
            }
            return false;
        }
        #endregion Methods
        #region IDisposable implementation

        public override async void Dispose()
        {
            if (_isBeingDestroyed)
                return;

            _parentConstraint.constraintActive = false;

            Proxies.Remove(Id);
            Debug.Log($"Stopped Proxy <i>\"{name}\"</i>", gameObject);

            try
            {
                // Finishes only when every part has been removed, for example through their
                // Detached events. It is checked each Update frame and cancelled if the helper is
                // destroyed first.
                await UniTask.WaitUntil(() => PreAssembledAttachables is not null && PreAssembledAttachables.Count == 0, PlayerLoopTiming.Update, this.GetCancellationTokenOnDestroy());


                while (RemoveRemainingChildren())
                {
                    // Any child still present here is logged as an error before being moved to the
                    // proxy's parent.
                    Debug.LogError($"Could not properly remove all children for Proxy <i>\"{name}\"</i>..\nTrying to remove remaining children..", gameObject);
                    await Task.Yield();
                }
                if (this.GetCancellationTokenOnDestroy().IsCancellationRequested)
                    return;
            }
            catch (Exception e)
            {
                // Cancellation, including destruction during the wait, returns without calling
                // Destroy.
                if (e is OperationCanceledException)
                {
                    Debug.Log($"Awaiting the removal of managed preassembled Attachables was cancelled via Cancellation Token..", gameObject);
                    return;
                }
                Debug.LogWarning($"Awaiting the removal of managed preassembled Attachables failed:\n{e.AggregateMessages()}", gameObject);
            }
            Debug.Log($"Destroying Empty & Uninitialized Proxy <i>\"{name}\"</i>", gameObject);
            Destroy(gameObject);
        }
        #endregion IDisposable implementation
    }
}
