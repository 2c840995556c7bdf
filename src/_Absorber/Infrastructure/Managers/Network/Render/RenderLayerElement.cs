/*
 * Decides whether a group of child renderers is drawn by combining three inputs: its own element
 * status, the named layer's status from RenderLayerManager, and an optional parent element's
 * render status. RenderChangeEvent combines them with AND or OR into RenderStatus, and
 * UpdateRendererStatuses applies the result to every child Renderer through forceRenderingOff.
 * Components ask for hiding through SetElementStatus, and the element stays hidden while any of
 * them is still in its request set. A parent raises onRenderStateChange only when its state flips,
 * so a change cascades down a chain of elements. Start registers the element with the manager, and
 * destroy or a pooled kill unregisters it.
 */
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.ObjectPool.Abstract;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.Network.Render
{
    [AbsLog("")]
    public class RenderLayerElement : SerializedMonoBehaviour, IKillableComponent
    {
        /// <summary>
        /// Defines whether a render layer element maintains full render state 
        /// if only one condition is met then it RendersState is TRUE (or)
        /// or if Both state conditions need to be TRUE (and)
        /// </summary>
        private enum LogicalOperation
        {
            AND,
            
            OR
        }

        /// <summary>
        /// Value that ElementStatus is reset to in Awake and again at the end of cleanup.
        /// </summary>
        [SerializeField] private bool DefaultElementStatus = true;
        /// <summary>
        /// Chooses how RenderChangeEvent combines the three inputs; a missing parent counts
        /// differently under each operation.
        /// </summary>
        [SerializeField] LogicalOperation layerOperation;
        [field: SerializeField] public bool ElementStatus { get; private set; } = true;
        [field: SerializeField] public bool RenderStatus { get; private set; } = true;

        [CanBeNull] [SerializeField] RenderLayerElement parentLayer;
        public List<Renderer> renderers = new List<Renderer>();

        [SerializeField] string renderLayerName = "default";
        [SerializeField] public bool autoPopulateOnStart = false;
        [SerializeField] public bool autoFindParentOnStart = false;

        public UnityEvent<bool> RenderStateChangeEvent;

        public bool ParentStatus
        {
            get => parentLayer != null && parentLayer.RenderStatus;
            set { }
        }

        public bool LayerStatus
        {
            get
            {
                // Outside play mode the layer always counts as on; during play a missing manager
                // makes it count as off.
                if (Application.isPlaying)
                {
                    return RenderLayerManager.Instance?.GetLayerStatus(renderLayerName) ?? false;

                }

                return true;
            }
        }

        /// <summary>
        /// Holds each component that currently asks for rendering off; being a HashSet, repeated
        /// requests from one component count once.
        /// </summary>
        HashSet<MonoBehaviour> _statusQueue = new HashSet<MonoBehaviour>();
        bool _layerStatus
        {
            get => LayerStatus;
            set { }
        }

        public string RenderLayerName => renderLayerName;

        public event RenderStateChange onRenderStateChange;
        public event RenderLayerChange onRenderLayerChange;

        public delegate void RenderStateChange();

        public delegate void RenderLayerChange();

        /// <summary>
        /// Subscribes to a parent assigned in the inspector; a parent found in Start is attached
        /// through SetElementParent instead.
        /// </summary>
        private void Awake()
        {
            ElementStatus = DefaultElementStatus;
            RenderStatus = true;

            if (parentLayer != null)
            {
                parentLayer.onRenderStateChange += RenderChangeEvent;
            }
        }

        private void Start()
        {
            // RenderLayerManager.Instance is dereferenced without a check here, so the manager
            // must exist before any element starts.
            RenderLayerManager.Instance.RegisterRenderer(renderLayerName, this);

            if (autoPopulateOnStart)
            {
                AutoPopulateChildRenderers();
            }

            if (autoFindParentOnStart)
            {
                // The search begins at the transform's parent because GetComponentInParent also
                // checks the object it is called on, which would return this element.
                RenderLayerElement newParent = base.transform.parent?.GetComponentInParent<RenderLayerElement>() ?? null;

                SetElementParent(newParent);
            }

            // Computes the first state only after registration, renderers and parent are in place.
            RenderChangeEvent();
        }

        private void OnDestroy()
        {
            CleanupRenderLayerElement();
        }

        /// <summary>
        /// UpdateRendererStatuses re-collects the same list on every recompute, so this mainly
        /// forces an immediate update.
        /// </summary>
        public void AutoPopulateChildRenderers()
        {
            renderers = GetComponentsInChildren<Renderer>(true).ToList();

            RenderChangeEvent();
        }

        /// <summary>
        /// A null argument is ignored, so an existing parent cannot be cleared here; the old
        /// parent's subscription is removed first so the element never listens to two parents.
        /// </summary>
        public void SetElementParent(RenderLayerElement newParent)
        {
            if(newParent == null) return;
            
            if (parentLayer != null)
            {
                parentLayer.onRenderStateChange -= RenderChangeEvent;
            }

            parentLayer = newParent;
            parentLayer.onRenderStateChange += RenderChangeEvent;
        }

        public void ChangeLayer(string layerName)
        {
            // Registration moves from the old name to the new one before listeners are told and
            // the state is recomputed against the new layer.
            RenderLayerManager.Instance.UnregisterRenderer(renderLayerName, this);

            renderLayerName = layerName;

            RenderLayerManager.Instance.RegisterRenderer(renderLayerName, this);

            onRenderLayerChange?.Invoke();
            RenderChangeEvent();
        }

        /// <summary>
        /// Maintains a queue for setting Element-based render statuses
        /// Any requested OFF status moves to the top of the queue.
        /// All TRUE statuses will reset renderer state once the queue is empty
        ///
        /// Ensures that at any given time, only one OFF status is in the queue before
        /// resetting to TRUE status
        /// </summary>
        public void SetElementStatus(bool elementStatus, MonoBehaviour o)
        {
            // The caller object is the key of its request, so the same instance must be passed to
            // turn rendering back on.
            if (elementStatus)
            {
                RemoveRenderOff(o);
            }
            else
            {
                AddRenderOff(o);
            }
        }

        public void UpdateLayerStatus()
        {
            RenderChangeEvent();
        }

        private void AddRenderOff(MonoBehaviour o)
        {
            // Only the first request into an empty set flips the state; later requests just join
            // the set.
            if (_statusQueue.Count == 0 && ElementStatus)
            {
                ElementStatus = false;
                RenderChangeEvent();
            }

            _statusQueue.Add(o);
        }

        /// <summary>
        /// Example: A and B both ask for off, so the first call hides; A asking for on leaves B in
        /// the set and the element hidden; B asking for on empties the set and shows it again.
        /// </summary>
        private void RemoveRenderOff(MonoBehaviour o)
        {
            if (_statusQueue.Contains(o))
                _statusQueue.Remove(o);

            if (_statusQueue.Count != 0) return; // Some Status Resets left in Queue

            if (ElementStatus) return; // Renderer already on (no changes necessary)

            ElementStatus = true;
            RenderChangeEvent();
        }

        /// <summary>
        /// Updates render state
        /// </summary>
        private void RenderChangeEvent()
        {
            var lastRenderState = RenderStatus;

            // Example: under AND, element on, layer on and no parent gives true, since a missing
            // parent counts as true; under OR, element off, layer off and no parent gives false,
            // since there it counts as false.
            RenderStatus = layerOperation == LogicalOperation.AND
                ? ElementStatus && LayerStatus && (parentLayer?.RenderStatus ?? true)
                : ElementStatus || LayerStatus || (parentLayer?.RenderStatus ?? false);

            // Passes whether the state actually changed, which decides if child elements are
            // notified.
            UpdateRendererStatuses(lastRenderState != RenderStatus);
        }

        protected virtual void UpdateRendererStatuses(bool sendUpdate)
        {
            // The this == null test uses Unity's destroyed-object check; an inactive or disabled
            // element leaves renderers and listeners untouched.
            if (this == null || !isActiveAndEnabled) return;

            // Renderers are re-collected on every update, including those on inactive children,
            // replacing whatever list was held before.
            renderers = GetComponentsInChildren<Renderer>(true).ToList();

            renderers.Where(r => r != null)
                .ForEach(r => r.forceRenderingOff = !RenderStatus);

            // The UnityEvent fires on every recompute, while onRenderStateChange below fires only
            // on a change, which keeps children from recomputing needlessly.
            RenderStateChangeEvent?.Invoke(RenderStatus);

            if (sendUpdate)
            {
                onRenderStateChange?.Invoke();
            }
        }

        void IKillableComponent.KillableStart()
        {
            // Clears requests left from the previous use of a pooled instance before running Start
            // again.
            _statusQueue.Clear();
            Start();
        }

        void IKillableComponent.KillableDestroy()
        {
            CleanupRenderLayerElement();
        }

        void CleanupRenderLayerElement()
        {
            RenderLayerManager.Instance.UnregisterRenderer(renderLayerName, this);

            // The parent is detached and cleared only when autoFindParentOnStart is set; otherwise
            // the field and its subscription stay.
            if (autoFindParentOnStart && parentLayer != null)
            {
                parentLayer.onRenderStateChange -= RenderChangeEvent;
                parentLayer = null;
            }

            _statusQueue.Clear();

            // Strip subscriptions
            onRenderStateChange = null;
            onRenderLayerChange = null;
            RenderStateChangeEvent.RemoveAllListeners();

            // Reset Renderer Components
            RenderStatus = ElementStatus = false;
            // Forcing both states false hides every child renderer, if the element is still active
            // and enabled, without notifying children; the states are then reset to the default
            // without recomputing, leaving the next Start to compute them.
            UpdateRendererStatuses(false);

            RenderStatus = ElementStatus = DefaultElementStatus;
        }
        
        #region Static Context
        private static ILogger Logger => _loggerLazy.Value;
        static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<RenderLayerElement>);

        /// <summary>
        /// Runs at play start before scenes load; an already created logger is replaced by a new
        /// Lazy, so the next use builds a fresh one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<ILogger>(ZLog.GetLogger<RenderLayerElement>);
            }
        }
        #endregion Static Context
    }
}
