/*
 * Transform change sent during manipulation; the defaults describe no change: zero offset,
 * identity rotation and unit scale.
 */
using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public class ManipulationEventArgs : EventArgs
    {
        public Vector3 Position = Vector3.zero;
        public Quaternion Rotation = Quaternion.identity;
        public Vector3 Scale = Vector3.one;
        public bool Smooth = true;
        public bool IsDelta = true;

        /// <summary>
        /// Moves Position and Rotation into the object's frame. For a 90° rotation about Y,
        /// Position (1,0,0) becomes (0,0,-1). Scale is left untouched.
        /// </summary>
        public void Rotate(Quaternion objectRotation)
        {
            Position = objectRotation * Position;
            Rotation = objectRotation * Rotation;
        }
    }
}
