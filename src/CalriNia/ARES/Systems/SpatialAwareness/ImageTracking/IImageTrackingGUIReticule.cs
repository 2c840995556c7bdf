/*
 * Reticule contract with Start and OnDestroy methods and an event that asks for tracking to be
 * cancelled.
 */
using System;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    public interface IImageTrackingGUIReticule
    {
        public event EventHandler<EventArgs> RequestTrackingCanceled; 

        public void Start();

        public void OnDestroy();
    }
}
