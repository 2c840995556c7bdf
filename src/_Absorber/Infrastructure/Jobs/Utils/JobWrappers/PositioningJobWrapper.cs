using _Absorber.Core.Jobs.Utility;
using _Absorber.Core.Network.Primatives;
using JobIt;
using JobIt.Runtime.Abstract;
using UnityEngine;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    /// <summary>
    /// Base for wrappers whose job data carries a map location; the location can be set before or
    /// after registration.
    /// </summary>
    public abstract class PositioningJobWrapper<T, TS> : JobWrapperBase<T, TS> , IPositioningJobWrapper where T : UpdateJob<TS> where TS : struct
    {
        private NetworkLocation _location;
        
        
        public NetworkLocation Location
        {
            get => _location;
            set
            {
                _location = value;
                // The location goes into the job data at once; UpdateJobData hands it to the job
                // only while registered, so a later registration carries it.
                UpdateLocation();
            } 
        }
        
        protected PositioningJobWrapper(Component owner, TS data) : base(owner, data)
        {
        }

        private void UpdateLocation()
        {
            // Once disposed, location changes are kept in the field but never reach the job.
            if(disposed) return;

            UpdateLocationInternal(_location);
        }

        protected abstract void UpdateLocationInternal(NetworkLocation location);
    }
}
