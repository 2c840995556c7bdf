// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.BaseDataProvider<T>: a data provider owned by the service T.
namespace Microsoft.MixedReality.Toolkit
{
    public abstract class BaseDataProvider<T> : BaseService, IMixedRealityDataProvider where T : IMixedRealityService
    {
        protected BaseDataProvider(T service, string name = null, uint priority = DefaultPriority, BaseMixedRealityProfile profile = null)
        {
            Service = service;
            Name = name;
            Priority = priority;
            ConfigurationProfile = profile;
        }

        protected T Service { get; set; }
    }
}
