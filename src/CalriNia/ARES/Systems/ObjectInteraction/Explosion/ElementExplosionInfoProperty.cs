/*
 * Gives each hierarchy element an explosion-information property whose geometry is filled in
 * lazily, one tree at a time. The constructor registers the property in a static per-tree bag.
 * InitializeAllForTree later measures the combined renderer bounds under a root transform and
 * hands each pending property the root-space center and corners, plus the current parameters. Each
 * renderer element then records its own pivot and bounds center relative to that root center.
 * Deserialized values refresh a static set of exploded properties and raise OnPropertyChanged,
 * which is also raised when a renderer element's info changes.
 */
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.HierarchyService;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    public class ElementExplosionInfoProperty : IHierarchyElementProperty<ExplosionInformation>
    {
        /// <summary>
        /// Properties that have been constructed but not yet measured, grouped by tree until
        /// InitializeAllForTree consumes the group.
        /// </summary>
        private static readonly ConcurrentDictionary<HierarchyTree, ConcurrentBag<ElementExplosionInfoProperty>> _uninitialized = new ConcurrentDictionary<HierarchyTree, ConcurrentBag<ElementExplosionInfoProperty>>();
        /// <summary>
        /// Properties whose applied factor is not approximately zero. Only UpdateExplodedState and
        /// Destroy modify this set.
        /// </summary>
        private static readonly HashSet<ElementExplosionInfoProperty> _currentlyExploded = new HashSet<ElementExplosionInfoProperty>();

        /// <summary>
        /// Invoked after the property's value changed. calledByService can be inspected to see if the value change happened locally or was 
        /// caused by a remote user.
        /// </summary>
        public event EventHandler<PropertyEventArgs> OnPropertyChanged;

        public bool IncludeChildren => false;

        /// <summary>
        /// Returns a new set on each access, so callers cannot change the internal set through it.
        /// </summary>
        public static HashSet<ElementExplosionInfoProperty> CurrentlyExploded => new HashSet<ElementExplosionInfoProperty>(_currentlyExploded);

        public ExplosionInformation Value { get; set; }

        public ExplosionInformation DefaultValue => new ExplosionInformation();

        public HierarchyTreeElement Reference { get; private set; }

        public ElementExplosionInfoProperty(HierarchyTreeElement reference)
        {
            Reference = reference;
            Value = new ExplosionInformation(this);

            // GetOrAdd creates the bag on first use for a tree. Every property built for that tree
            // waits in it until InitializeAllForTree runs.
            _uninitialized.GetOrAdd(reference.HierarchyTree, new ConcurrentBag<ElementExplosionInfoProperty>()).Add(this);
        }

        public bool HasDefaultValue => Value.Equals(DefaultValue);

        public void Init() {}

        /// <summary>
        /// Needs at least one renderer, because index 0 seeds the result. Example: world bounds
        /// (0,0,0)-(1,1,1) and (2,0,0)-(3,1,1) combine to (0,0,0)-(3,1,1), with center
        /// (1.5,0.5,0.5).
        /// </summary>
        private static Bounds FindBounds(Renderer[] renderers)
        {
            Bounds generalBounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
            {
                generalBounds.Encapsulate(renderers[i].bounds);
            }
            return generalBounds;
        }

        public static void InitializeAllForTree(HierarchyTree tree, Transform root, ExplosionParamters paramters)
        {
            // Logs and returns when no property was registered for this tree, or when the tree was
            // already initialized and its bag removed.
            if(!_uninitialized.TryGetValue(tree, out var queue))
            {
                Debug.LogError("Queue not found for tree");
                return;
            }

            var renderers = root.GetComponentsInChildren<Renderer>(true);
            // With no renderers under root nothing is measured, and the bag is kept, so its
            // properties stay pending for a later call.
            if(renderers == null || renderers.Length < 1)
            {
                return;
            }

            var generalBounds = FindBounds(renderers);
            // The combined bounds are in world space; center, min and max are each converted into
            // root local space.
            var generalCenterInRootLs = root.InverseTransformPoint(generalBounds.center);
            var generalMin = root.InverseTransformPoint(generalBounds.min);
            var generalMax = root.InverseTransformPoint(generalBounds.max);

            foreach (var prop in queue)
            {
                prop.Initialize(paramters, root, generalCenterInRootLs, generalMin, generalMax);
            }
            // The bag is removed only after a full pass. Properties constructed later for the same
            // tree go into a new bag and need another call.
            _uninitialized.TryRemove(tree, out _);
        }

        private void Initialize(ExplosionParamters currentParamters, Transform root, Vector3 originalGeneralCenterInRootLocalSpace, Vector3 originalGeneralMinInRootLocalSpace, Vector3 originalGeneralMaxInRootLocalSpace)
        {
            var val = Value;

            val.CurrentAppliedParamters.CopyValuesFrom(currentParamters, false);
            val.rootReference = root;

            val.OriginalRootCenterInRootLocalSpace = originalGeneralCenterInRootLocalSpace;
            val.OriginalRootMinInRootLocalSpace = originalGeneralMinInRootLocalSpace;
            val.OriginalRootMaxInRootLocalSpace = originalGeneralMaxInRootLocalSpace;

            var localModelTransform = Reference.ModelNode;

            val.ownReference = localModelTransform;
            // Elements without a Renderer on their model node keep only the root data and
            // references, and never subscribe to OnInfoChanged.
            val.isRenderer = localModelTransform.TryGetComponent<Renderer>(out var renderer);
            if (!val.isRenderer)
            {
                Value = val;
                return;
            }

            var ownPivotInRootLocalSpace = root.InverseTransformPoint(localModelTransform.position);
            val.OwnPivotInRootLocalSpace = ownPivotInRootLocalSpace;


            var ownBoundsCenter = renderer.bounds.center;
            var ownBoundsCenterInRootLocalSpace = root.InverseTransformPoint(ownBoundsCenter);
            val.OwnCenterInRootLocalSpace = ownBoundsCenterInRootLocalSpace;

            // Example: pivot at root-local (2,0,0) and own bounds center at (2,1,0) give (0,-1,0).
            // With the root center at (0,1,0), the root-center-to-own-center offset is (2,0,0).
            var ownCenterToOwnPivotInRootLs = ownPivotInRootLocalSpace - ownBoundsCenterInRootLocalSpace;
            val.OwnCenterToOwnPivotInRootLocalSpace = ownCenterToOwnPivotInRootLs;

            var rootCenterToOwnCenterInRootLs = ownBoundsCenterInRootLocalSpace - val.OriginalRootCenterInRootLocalSpace;
            val.RootCenterToOwnCenterInRootLocalSpace = rootCenterToOwnCenterInRootLs;

            // Forwards later info changes as OnPropertyChanged, passing the calledByService flag
            // through unchanged.
            val.OnInfoChanged += OnInfoChanged;
        }

        private void OnInfoChanged(ExplosionInformation obj, bool calledByService)
        {
            OnPropertyChanged?.Invoke(this, new PropertyEventArgs(this, calledByService));
        }

        public void UpdateExplodedState()
        {
            // Approximately uses a small tolerance, so a factor such as 0.0000001 counts as not
            // exploded.
            if (Mathf.Approximately(Value.CurrentAppliedParamters.Factor, 0f))
            {
                _currentlyExploded.Remove(this);
            }
            else
            {
                _currentlyExploded.Add(this);
            }
        }

        public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
        {
            return serializationProvider.ToBytes(Value);
        }

        /// <summary>
        /// Deserializes into the existing Value object from the start of data. It then refreshes
        /// the exploded set before notifying listeners, so handlers see current membership.
        /// calledFromService defaults to true.
        /// </summary>
        public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] data, bool calledFromService = true)
        {
            ArraySegment<byte> segmentToRead = new ArraySegment<byte>(data);
            Value.FromBytes(serializationProvider, ref segmentToRead);

            UpdateExplodedState();
            OnPropertyChanged?.Invoke(this, new PropertyEventArgs(this, calledFromService));
        }

        /// <summary>
        /// Drops the property from the exploded set, so CurrentlyExploded no longer returns it.
        /// </summary>
        public void Destroy()
        {
            _currentlyExploded.Remove(this);
            Reference = null;
        }
    }
}
