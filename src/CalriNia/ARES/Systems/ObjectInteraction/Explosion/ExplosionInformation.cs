/*
 * Holds, for one object, references to its own and its root Transform, geometry precomputed in the
 * root's local space, and the explosion parameters currently applied to it. Only those parameters
 * take part in serialization. Every constructor subscribes to the parameter change event, so any
 * setter, reset, copy or deserialization on them is re-raised as OnInfoChanged with this instance
 * and the same flag. Equality compares only the applied parameters, while the hash comes from the
 * associated property.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.HierarchyService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion {
    [Serializable]
    public class ExplosionInformation : ISynchronizable, IEquatable<ExplosionInformation> {
        /// <summary>
        /// Set only by the property constructor and the copy constructor; stays null for instances
        /// made with the parameterless constructor.
        /// </summary>
        public readonly ElementExplosionInfoProperty AssociatedProperty;
        public Transform rootReference;
        public Transform ownReference;
        public Vector3 OriginalRootCenterInRootLocalSpace;
        public Vector3 OriginalRootMinInRootLocalSpace;
        public Vector3 OriginalRootMaxInRootLocalSpace;
        public Vector3 OwnPivotInRootLocalSpace;
        public Vector3 OwnCenterInRootLocalSpace;
        public Vector3 OwnCenterToOwnPivotInRootLocalSpace;
        public Vector3 RootCenterToOwnCenterInRootLocalSpace;
        public bool isRenderer;

        /// <summary>
        /// Created once per instance and never replaced, so the handler attached in each
        /// constructor stays attached for the object's lifetime.
        /// </summary>
        public readonly ExplosionParamters CurrentAppliedParamters = new ExplosionParamters();
        public Action<ExplosionInformation, bool> OnInfoChanged;

        /// <summary>
        /// Encodes only the applied parameters; Transforms and geometry are not included, so a
        /// receiving side keeps its own.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider) {
            return serializationProvider.ToBytes((ISynchronizable)CurrentAppliedParamters);
        }

        public void FromBytes(BinarySerializationProvider serializationProvider,
            ref ArraySegment<byte> bytes) {
            // Reads in place and advances the segment; the parameters then raise their event with
            // false, which arrives as OnInfoChanged(this, false).
            CurrentAppliedParamters.FromBytes(serializationProvider, ref bytes);
        }

        public ExplosionInformation() {
            CurrentAppliedParamters.OnParamtersChanged += OnParamtersChanged;
        }

        private void OnParamtersChanged(ExplosionParamters obj, bool calledByService) {
            OnInfoChanged?.Invoke(this, calledByService);
        }

        public ExplosionInformation(ExplosionInformation source) {
            AssociatedProperty = source.AssociatedProperty;
            rootReference = source.rootReference;
            ownReference = source.ownReference;
            OwnPivotInRootLocalSpace = source.OwnPivotInRootLocalSpace;
            OriginalRootCenterInRootLocalSpace = source.OriginalRootCenterInRootLocalSpace;
            OwnCenterInRootLocalSpace = source.OwnCenterInRootLocalSpace;
            OwnCenterToOwnPivotInRootLocalSpace = source.OwnCenterToOwnPivotInRootLocalSpace;
            OriginalRootMinInRootLocalSpace = source.OriginalRootMinInRootLocalSpace;
            OriginalRootMaxInRootLocalSpace = source.OriginalRootMaxInRootLocalSpace;
            RootCenterToOwnCenterInRootLocalSpace = source.RootCenterToOwnCenterInRootLocalSpace;
            isRenderer = source.isRenderer;
            // Values are copied before subscribing, so building a copy never raises OnInfoChanged.
            CurrentAppliedParamters.CopyValuesFrom(source.CurrentAppliedParamters, false);
            CurrentAppliedParamters.OnParamtersChanged += OnParamtersChanged;
        }

        public ExplosionInformation(ElementExplosionInfoProperty associatedProperty) {
            AssociatedProperty = associatedProperty;
            CurrentAppliedParamters.OnParamtersChanged += OnParamtersChanged;
        }

        public bool Equals(ExplosionInformation other) {
            // Two infos for different objects count as equal when their parameters match.
            return CurrentAppliedParamters.Equals(other.CurrentAppliedParamters);
        }

        public override bool Equals(object obj) {
            return Equals((ExplosionInformation)obj);
        }

        public override int GetHashCode() {
            // Yields 0 when no property is associated.
            return AssociatedProperty != null ? AssociatedProperty.GetHashCode() : 0;
        }
    }
}
