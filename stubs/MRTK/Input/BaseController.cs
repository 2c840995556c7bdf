// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.BaseController: a controller with handedness, input source and tracking state; a hand's
// visualizer is the profile's hand visualizer of its side.
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public abstract class BaseController : IMixedRealityController
    {
        protected BaseController(TrackingState trackingState, Handedness controllerHandedness, IMixedRealityInputSource inputSource = null, MixedRealityInteractionMapping[] interactions = null)
        {
            TrackingState = trackingState;
            ControllerHandedness = controllerHandedness;
            InputSource = inputSource;
            Interactions = interactions ?? System.Array.Empty<MixedRealityInteractionMapping>();
            Enabled = true;
        }

        public bool Enabled { get; set; }

        public TrackingState TrackingState { get; protected set; }

        public Handedness ControllerHandedness { get; }

        public IMixedRealityInputSource InputSource { get; }

        public IMixedRealityControllerVisualizer Visualizer { get; protected set; }

        public bool IsPositionAvailable { get; protected set; }

        public bool IsPositionApproximate { get; protected set; }

        public bool IsRotationAvailable { get; protected set; }

        public MixedRealityInteractionMapping[] Interactions { get; private set; }

        public Vector3 AngularVelocity { get; protected set; }

        public Vector3 Velocity { get; protected set; }

        public virtual bool IsInPointingPose => true;

        /// <summary>Instantiates the profile's global hand visualizer of the controller's side, whose visualizer component is this
        /// controller's visualizer.</summary>
        internal void RenderHandModel(MixedRealityControllerVisualizationProfile profile)
        {
            var prefab = ControllerHandedness == Handedness.Left ? profile?.GlobalLeftHandVisualizer : profile?.GlobalRightHandVisualizer;
            if (prefab == null) return;
            // Unlike MRTK, which parents the new object under the playspace and logs an error when
            // it lacks a visualizer component, this stub leaves the copy at the scene root and
            // says nothing.
            Visualizer = Object.Instantiate(prefab).GetComponent<IMixedRealityControllerVisualizer>();
            if (Visualizer != null) Visualizer.Controller = this;
        }
    }
}
