/*
 * Event payloads for pointer input. PointerEventArgs carries only the source identifier.
 * InteractionPointerEventArgs adds the pointer ray, its position and its movement since the last
 * update. All of these stay publicly settable after construction.
 */
using System;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.InputService
{
    /// <summary>
    /// Contains the identifier of the pointer source.
    /// </summary>
    public class PointerEventArgs : EventArgs
    {
        public uint SourceID { get; set; }

        public PointerEventArgs(uint sourceID)
        {
            this.SourceID = sourceID;
        }
    }

    /// <summary>
    /// Contains information about the pointer.
    /// </summary>
    public class InteractionPointerEventArgs : PointerEventArgs
    {
        public Ray Ray { get; set; }
        public Vector3 PointerPosition { get; set; }
        /// <summary>
        /// Change in pointer position supplied by the raiser, stored as given.
        /// </summary>
        public Vector3 DeltaPointerPosition { get; set; }

        public InteractionPointerEventArgs(Ray ray, Vector3 pointerPosition, Vector3 deltaPointerPosition, uint sourceID) : base(sourceID)
        {
            this.Ray = ray;
            this.PointerPosition = pointerPosition;
            this.DeltaPointerPosition = deltaPointerPosition;
            this.SourceID = sourceID;
        }

    }
}
