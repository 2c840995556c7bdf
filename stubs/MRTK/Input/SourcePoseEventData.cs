// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.SourcePoseEventData<T>: a source's pose changed.
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class SourcePoseEventData<T> : SourceStateEventData
    {
        public SourcePoseEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public T SourceData { get; private set; }

        public void Initialize(IMixedRealityInputSource inputSource, IMixedRealityController controller, T data)
        {
            Initialize(inputSource, controller);
            SourceData = data;
        }
    }
}
