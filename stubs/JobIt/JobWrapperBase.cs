// Stand-in for JobIt.Runtime.Abstract.JobWrapperBase<TJob, TData> (JobIt job scheduler): one owner's registration with a job;
// registered when made, withdrawn on WithdrawFromJob or Dispose.
using System;
using JobIt.Runtime.Impl.JobScheduler;
using UnityEngine;

namespace JobIt.Runtime.Abstract
{
    public abstract class JobWrapperBase<TJob, TData> : IDisposable where TJob : UpdateJob<TData> where TData : struct
    {
        protected readonly Component owner;
        protected TData currentData;
        protected bool isRegistered;
        protected bool disposed;

        protected JobWrapperBase(Component owner, TData data)
        {
            this.owner = owner;
            currentData = data;
            RegisterToJob();
        }

        public void RegisterToJob()
        {
            if (disposed || isRegistered)
                return;
            UpdateJobScheduler.Register<TJob, TData>(owner, currentData);
            isRegistered = true;
        }

        public void WithdrawFromJob()
        {
            if (!isRegistered)
                return;
            UpdateJobScheduler.Withdraw<TJob, TData>(owner);
            isRegistered = false;
        }

        /// <summary>Stores the new data and, while registered, hands it to the job.</summary>
        public void UpdateJobData(TData data)
        {
            currentData = data;
            if (isRegistered && !disposed)
                UpdateJobScheduler.UpdateJobData<TJob, TData>(owner, data);
        }

        public virtual void Dispose()
        {
            if (disposed)
                return;
            WithdrawFromJob();
            disposed = true;
        }
    }
}
