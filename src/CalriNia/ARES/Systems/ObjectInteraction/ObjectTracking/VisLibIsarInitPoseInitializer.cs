/*
 * Delegates the session to the serialized AresXrTracker. SetContentAndInitialize first hands the
 * tracking reference to the tracker, which puts the content under the camera in init mode, then
 * sets up the tracking camera helper with the reference and the mediator's tracking state
 * provider. The two reset methods pass straight through to the tracker.
 */
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class VisLibIsarInitPoseInitializer : BaseVisionLibInitializer<TrackingCameraStandaloneHelper>
    {
        [SerializeField] private AresXrTracker _xrTracker;

        protected TrackingCameraStandaloneHelper IsarTrackingCamHelper { get => TrackingCameraHelper; }

        public override void PrepareCustomAugmentationReference() { }

        public void SetContentAndInitialize(TrackingReferenceDescription trackingDescr)
        {
            _xrTracker.SetContentAndInitialize(trackingDescr);
            SetCustomAugmentationReference(trackingDescr);
        }

        public void ResetAfterApply()
        {
            _xrTracker.ResetAfterApply();
        }

        public void ResetAfterCancel()
        {
            _xrTracker.ResetAfterCancel();
        }

        private void SetCustomAugmentationReference(TrackingReferenceDescription trackingDescr)
        {
            var trackingRefGo = trackingDescr.TrackingReferenceGo;
            AresTrackingStateProvider trackingStateProvider = Mediator.TrackingStateProvider;

            this.TrackingCameraHelper.TrackingRefDescription = trackingDescr;
            // The reference description is assigned before Initialize, so the helper has it when
            // initialization runs.
            TrackingCameraHelper.Initialize(trackingRefGo, trackingStateProvider);
            SetLearningFinished(true);
        }
    }
}
