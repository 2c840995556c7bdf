// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.BaseInputDeviceManager: base of the input data providers.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public abstract class BaseInputDeviceManager : BaseDataProvider<IMixedRealityInputSystem>, IMixedRealityInputDeviceManager
    {
        protected BaseInputDeviceManager(IMixedRealityInputSystem inputSystem, string name = null, uint priority = DefaultPriority, BaseMixedRealityProfile profile = null)
            : base(inputSystem, name, priority, profile)
        {
        }

        protected MixedRealityInputSystemProfile InputSystemProfile => Service?.InputSystemProfile;

        public bool EnablePointerCache { get; set; } = true;

        public virtual IMixedRealityController[] GetActiveControllers() => System.Array.Empty<IMixedRealityController>();
    }
}
