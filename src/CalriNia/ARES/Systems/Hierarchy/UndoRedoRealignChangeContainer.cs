/*
 * Records world positions and rotations of transforms for a realign undo step. Each
 * UndoRedoRealignRootContainer captures one transform when built and writes those values back in
 * Apply.
 */
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using CalriNia.Services.HierarchyService;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalriNia.ARES.Systems.Hierarchy
{
    /// <summary>
    /// Simple container representing the state of hierarchy children before and after realignment action.
    /// </summary>
    public class UndoRedoRealignChangeContainer
    {
        public readonly List<UndoRedoRealignRootContainer> Roots;

        public UndoRedoRealignChangeContainer(UndoRedoRealignChangeContainer copy)
        {
            // The new container refers to the same Roots list as the source, not a copy of it.
            this.Roots = copy.Roots;
        }

        public UndoRedoRealignChangeContainer(IEnumerable<UndoRedoRealignRootContainer> roots)
        {
            this.Roots = roots.ToList();
        }
    }

    public class UndoRedoRealignRootContainer
    {
        public Transform Root;
        public Vector3 Position;
        public Quaternion Rotation;

        /// <summary>
        /// Values are read at construction, so the container must be built before the transform
        /// moves.
        /// </summary>
        public UndoRedoRealignRootContainer(Transform root)
        {
            Root = root;
            Position = Root.position;
            Rotation = Root.rotation;
        }

        /// <summary>
        /// Restores the captured world-space values, not local ones.
        /// </summary>
        public void Apply()
        {
            Root.position = Position;
            Root.rotation = Rotation;
        }
    }
}
