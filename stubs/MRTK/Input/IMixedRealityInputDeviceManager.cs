// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityInputDeviceManager: a data provider that owns controllers.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityInputDeviceManager : IMixedRealityDataProvider
    {
        IMixedRealityController[] GetActiveControllers();
    }
}
