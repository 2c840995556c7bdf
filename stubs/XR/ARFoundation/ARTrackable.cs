// Stand-in for Unity's UnityEngine.XR.ARFoundation.ARTrackable: the scene component of an AR trackable.
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine.XR.ARFoundation
{
    public abstract class ARTrackable : MonoBehaviour
    {
        [SerializeField]
        private bool m_DestroyOnRemoval = true;

        public bool destroyOnRemoval
        {
            get => m_DestroyOnRemoval;
            set => m_DestroyOnRemoval = value;
        }

        public abstract TrackableId trackableId { get; }

        public abstract TrackingState trackingState { get; }

        public bool pending { get; internal set; }
    }
}
