/*
 * Snapshot used for undo and redo: a private copy of the parameters plus sets of affected
 * explosion infos and selected hierarchy elements. Both constructors copy collections into new
 * sets and parameter values into an owned instance, so later edits to the sources do not change
 * the snapshot, though the ExplosionInformation objects themselves are shared, not cloned.
 * Equality looks at parameters and affected objects only, never at the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.Services.HierarchyService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion {
    public class UndoableExplosionActionContainer : IEquatable<UndoableExplosionActionContainer> {
        public readonly HashSet<ExplosionInformation> AffectedObjects;
        public readonly HashSet<HierarchyTreeElement> Selected;
        public readonly ExplosionParamters Paramters = new ExplosionParamters();

        public UndoableExplosionActionContainer(UndoableExplosionActionContainer origin) {
	        Paramters.CopyValuesFrom(origin.Paramters, false);
	        // The set uses ExplosionInformation's equality, so two infos with equal property hash
	        // and equal parameters collapse into one entry.
	        AffectedObjects = new HashSet<ExplosionInformation>(origin.AffectedObjects);
	        Selected = new HashSet<HierarchyTreeElement>(origin.Selected);
        }
        
        public UndoableExplosionActionContainer(HashSet<ExplosionInformation> affectedObjects, ExplosionParamters paramters, List<HierarchyTreeElement> selected) {
	        Paramters.CopyValuesFrom(paramters, false);
	        AffectedObjects = new HashSet<ExplosionInformation>(affectedObjects);
	        Selected = new HashSet<HierarchyTreeElement>(selected);
        }

        /// <summary>
        /// Removes entries for which the references are broken. Should be called before doing an undo/redo action!
        /// </summary>
        public void RemoveInvalidEntries() {
	        // A Unity object tests false once destroyed or when unassigned, so entries whose own
	        // Transform is gone are dropped.
	        AffectedObjects.RemoveWhere(element => !element.ownReference);
        }

        public bool Equals(UndoableExplosionActionContainer other) {
	        // SequenceEqual compares elements pairwise in enumeration order rather than as sets.
	        return Paramters.Equals(other.Paramters) && AffectedObjects.SequenceEqual(other.AffectedObjects);
        }

        public override bool Equals(object obj) {
	        // Checking the runtime type first makes objects of any other type return false instead
	        // of failing the cast.
	        if (obj.GetType() != GetType()) {
		        return false;
	        }

	        return Equals((UndoableExplosionActionContainer) obj);
        }

        public override int GetHashCode() {
	        // Uses zero for the set part when AffectedObjects is null.
	        return Paramters.GetHashCode() * 397 ^ (AffectedObjects != null ? AffectedObjects.GetHashCode() : 0);
        }
    }
}
