// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.BaseCoreSystem: a core system (input, spatial awareness, ...) with its profile.
namespace Microsoft.MixedReality.Toolkit
{
    public abstract class BaseCoreSystem : BaseEventSystem
    {
        protected BaseCoreSystem(BaseMixedRealityProfile profile)
        {
            ConfigurationProfile = profile;
        }
    }
}
