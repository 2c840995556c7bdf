using System;
using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    /// <summary>
    /// Action class describing all Action that can occur during the runtime of the corresponding
    /// CalriNiaGUIController that does not directly influence the GUI state (instances like a list )
    /// are proposed in form of a C# delegate (re-usable methods)
    /// </summary>
    public class ImageTrackingGUIActions : VeldeLin.Core.GUI.CalriNiaGUIActions
    {
        /// <summary>
        /// Delegate that will be executed if the tracking process is cancled.
        /// </summary>
        public Action TrackingCanceled = null;

        /// <summary>
        /// Delegate associated with the Event raised in
        /// ImageTrackingVisualizer when the visualization
        /// animation is finished.
        /// </summary>
        public Action TrackingAnimationFinished = null;
        
        /// <summary>
        /// Allows to set the World Anchor Transform to the
        /// Transform provided as parameter.
        /// </summary>
        public Action<Transform> SetAppWorldToReference = null;

        /// <summary>
        /// Allows to remove the visualization created at a registration phase time.
        /// </summary>
        public Action CancelSetAppWorld = null;


        /// <summary>
        /// Delegate that will be executed if the value of scanning property has changed.
        /// </summary>
        public Action<bool> ScanningStateChanged = null;
    }
}
