// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.BaseService: default life cycle of a toolkit service.
namespace Microsoft.MixedReality.Toolkit
{
    public abstract class BaseService : IMixedRealityService, IMixedRealityServiceState
    {
        public const uint DefaultPriority = 10;

        public virtual string Name { get; protected set; }

        public virtual uint Priority { get; protected set; } = DefaultPriority;

        public virtual BaseMixedRealityProfile ConfigurationProfile { get; protected set; }

        public virtual bool IsInitialized { get; protected set; }

        public virtual bool IsEnabled { get; protected set; }

        public virtual bool IsMarkedDestroyed { get; protected set; }

        public virtual void Initialize()
        {
            IsInitialized = true;
        }

        public virtual void Reset()
        {
        }

        public virtual void Enable()
        {
            IsEnabled = true;
        }

        public virtual void Update()
        {
        }

        public virtual void LateUpdate()
        {
        }

        public virtual void Disable()
        {
            IsEnabled = false;
        }

        public virtual void Destroy()
        {
            IsInitialized = false;
            IsEnabled = false;
            IsMarkedDestroyed = true;
        }

        /// <summary>
        /// Forwards only to the empty Dispose(bool); unlike MRTK's BaseService, the stub has no
        /// finalizer and does not call GC.SuppressFinalize.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
