// Stand-in for Unity's UnityEngine.XR.ARFoundation.ARTrackable<TSessionRelativeData, TTrackable>: a trackable with its session-relative data.
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine.XR.ARFoundation
{
    public abstract class ARTrackable<TSessionRelativeData, TTrackable> : ARTrackable
        where TSessionRelativeData : struct, ITrackable
        where TTrackable : ARTrackable<TSessionRelativeData, TTrackable>
    {
        public TSessionRelativeData sessionRelativeData { get; private set; }

        public override TrackableId trackableId => sessionRelativeData.trackableId;

        public override TrackingState trackingState => sessionRelativeData.trackingState;

        /// <summary>Takes new session-relative data and moves the object to its pose.</summary>
        protected internal virtual void SetSessionRelativeData(TSessionRelativeData data)
        {
            sessionRelativeData = data;
            transform.localPosition = data.pose.position;
            transform.localRotation = data.pose.rotation;
        }
    }
}
