// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.BaseInputEventData: input event data with source and action.
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public abstract class BaseInputEventData : GenericBaseEventData
    {
        protected BaseInputEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public IMixedRealityInputSource InputSource { get; private set; }

        public uint SourceId => InputSource?.SourceId ?? 0;

        public MixedRealityInputAction MixedRealityInputAction { get; private set; }

        protected void BaseInitialize(IMixedRealityInputSource inputSource, MixedRealityInputAction inputAction)
        {
            base.BaseInitialize(inputSource);
            InputSource = inputSource;
            MixedRealityInputAction = inputAction;
        }
    }
}
