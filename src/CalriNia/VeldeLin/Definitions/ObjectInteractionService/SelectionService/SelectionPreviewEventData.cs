/*
 * Describes a selection preview primitive and its pose; every property is fixed at construction.
 */
using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public class SelectionPreviewEventData : EventArgs
    {
        public SelectionPreviewPrimitive PreviewPrimitive { get; }
        public Vector3 Position { get; }
        public Quaternion Rotation { get; }
        public Vector3 Scale { get; }

        public SelectionPreviewEventData(SelectionPreviewPrimitive previewPrimitive, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            PreviewPrimitive = previewPrimitive;
            Position = position;
            Rotation = rotation;
            Scale = scale;
        }

        /// <summary>
        /// The parameterless form stands for no preview: primitive None, identity rotation, and
        /// zero scale rather than one.
        /// </summary>
        public SelectionPreviewEventData()
        {
            PreviewPrimitive = SelectionPreviewPrimitive.None;
            Position = Vector3.zero;
            Rotation = Quaternion.identity;
            Scale = Vector3.zero;
        }
    }
}
