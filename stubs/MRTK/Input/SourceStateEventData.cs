// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.SourceStateEventData: an input source detected or lost.
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class SourceStateEventData : BaseInputEventData
    {
        public SourceStateEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public IMixedRealityController Controller { get; private set; }

        public void Initialize(IMixedRealityInputSource inputSource, IMixedRealityController controller)
        {
            BaseInitialize(inputSource, MixedRealityInputAction.None);
            Controller = controller;
        }
    }
}
