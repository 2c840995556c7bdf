/*
 * An abstract network behaviour that keeps a server-owned NetworkList of points and mirrors it
 * into visuals through the abstract hooks that subclasses supply. Any client asks the server to
 * change the list through the RPCs; the replicated list then raises change events that reach the
 * OnListUpdate_* handlers. On spawn it awaits SetupCollection, subscribes to OnListChanged, and
 * builds visuals for every point already in the list. Only after that does it raise
 * OnCollectionSetup. Despawn unsubscribes the change handler and drops all OnCollectionSetup
 * listeners.
 */
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.Core.Network.Primatives
{
    [GenerateSerializationForGenericParameter(0)]
    [AbsLog]
    public abstract partial class NetworkPointCollection<T> : Network.Utils.AbsNetworkBehaviour, ObjectPool.Abstract.IKillableComponent where T : unmanaged, System.IEquatable<T>
    {
        #region Fields

        /// <summary>
        /// Created in Awake rather than at spawn, so the list exists before OnNetworkSpawn reads
        /// it.
        /// </summary>
        protected NetworkList<T> VisualPoints;

        /// <summary>
        /// Executed on every client after the network list is setup. The list is guaranteed to be instantiated
        /// </summary>
        public System.Action OnCollectionSetup;

        #endregion
        
        /// <summary>
        /// Static per closed generic type, so each T gets its own logger, built on first use.
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;
        // ReSharper disable once StaticMemberInGenericType
        private static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<NetworkPointCollection<T>>());
        
        /// <summary>
        /// SubsystemRegistration runs at the start of each play session, even when domain reload is
        /// off. Swapping in a fresh Lazy here stops a logger from an earlier session being reused.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<NetworkPointCollection<T>>());
            }
        }

        #region Overrides

        /// <summary>
        /// Called to generate the visual representation for the provided point
        /// </summary>
        /// <param name="point">Point to generate visuals for</param>
        protected abstract void GeneratePointVisuals(T point);

        /// <summary>
        /// Called to remove the visual representation for a point set at the provided index
        /// </summary>
        protected abstract void RemovePointVisuals(int index);
        
        /// <summary>
        /// Called to update visual representation of the points set at the provided index
        /// </summary>
        /// <param name="index">Index of the NetworkList</param>
        /// <param name="newPosition">New position to use</param>
        protected abstract void UpdatePointVisuals(int index, T newPosition);

        /// <summary>
        /// Called to clear all visual representation of the points
        /// </summary>
        protected abstract void ClearPointVisuals();
        
        #endregion

        #region Unity Methods

        public virtual void Awake()
        {
            VisualPoints = new NetworkList<T>();
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // Runs fire-and-forget, so any exception in the setup is not seen by this caller.
            SetupCollectionInternal(despawnCancellationToken).Forget();
        }

        public override void OnNetworkDespawn()
        {
            // Without this unsubscribe, a later spawn would subscribe OnListChange a second time
            // and process each list change twice.
            VisualPoints.OnListChanged -= OnListChange;
            OnCollectionSetup = null;
            base.OnNetworkDespawn();
        }

        /// <summary>
        /// Callback from network, when called must do ALL setup. GeneratePointVisuals will be CALLED for all SERVER and CLIENT pre-existing points, <b>VisualPoints Will be populated at this state</b>.
        /// </summary>
        async UniTaskVoid SetupCollectionInternal(System.Threading.CancellationToken token)
        {
            await SetupCollection(token);
            // If the token was cancelled during the await, the method returns before subscribing
            // or building any visuals.
            if (token.IsCancellationRequested) return;
            // Subscribing before the loop means changes that arrive after this point reach
            // OnListChange, while the loop covers the points already present.
            VisualPoints.OnListChanged += OnListChange;
            foreach (var p in VisualPoints)
                GeneratePointVisuals(p);
            // Raised once per spawn, after the visuals for the existing points have been built.
            OnCollectionSetup?.Invoke();
        }

        /// <summary>
        /// The default completes at once. Override it to await whatever the visuals need before
        /// they are built.
        /// </summary>
        protected virtual UniTask SetupCollection(System.Threading.CancellationToken token) => UniTask.CompletedTask;

        #endregion

        #region List 

        protected virtual void OnListUpdate_Clear()
        {
            ClearPointVisuals();
        }

        protected virtual void OnListUpdate_Full()
        {
            // A full list is only logged, and no visuals change.
            Logger.Critical(this, $"{gameObject.name} IS FULL");
        }

        protected virtual void OnListUpdate_UpdatePoint(int index, T newPosition)
        {
            UpdatePointVisuals(index, newPosition);
        }

        protected virtual void OnListUpdate_RemovePoint(int index)
        {
            RemovePointVisuals(index);
        }

        protected virtual void OnListUpdate_AddPoint(T point) => GeneratePointVisuals(point);
        /// <summary>
        /// An insert shifts every later index, so all visuals are rebuilt instead of patched. For
        /// example, inserting X at 1 in [A, B] clears the visuals and regenerates A, X and B.
        /// </summary>
        protected virtual void OnListUpdate_InsertPoint(T point, int index)
        {
            ClearPointVisuals();
            foreach (var p in VisualPoints)
                GeneratePointVisuals(p);
        }
        
        #region Network 
        /// <summary>
        /// Any client may call these RPCs, since ownership is not required, and they run only on
        /// the server. DeferLocal delays the call when the server itself is the caller. The
        /// server's list change then replicates to every client.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        public void AddPoint_ServerRPC(T newPoint)
        {
            VisualPoints.Add(newPoint);
        }
        
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        public void InsertPoint_ServerRPC(int index, T newPoint)
        {
            VisualPoints.Insert(index, newPoint);
        }
        
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        public void RemovePoint_ServerRPC(int index)
        {
            VisualPoints.RemoveAt(index);
        }

        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        public void ClearList_ServerRPC()
        {
            VisualPoints.Clear();
        }
        
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        public void UpdatePoint_ServerRPC(int index, T newPoint)
        {
            // The true argument forces a change event even when newPoint equals the stored value.
            VisualPoints.Set(index, newPoint, true);
        }

        #endregion
        
        #endregion
    }
}
