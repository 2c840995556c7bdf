/*
 * Base event data for an image tracking update, carrying the tracked image's id and transform;
 * both can be set only inside the class.
 */
using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService
{
    public class ImageTrackingEventArgs : EventArgs
    {
        public ImageTrackingEventArgs(Guid id, Transform currentTransform)
        {
            Id = id;
            CurrentTransform = currentTransform;
        }

        public Transform CurrentTransform { get; private set; }
        public Guid Id { get; private set; }
    }
}
