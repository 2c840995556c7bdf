// Stand-in for JobIt.Runtime.Abstract.UpdateJob<T> (JobIt job scheduler): a job object that keeps one data element per
// registered owner in native containers and schedules one Unity job over all of them (jobs run inline here).
using System;
using System.Collections.Generic;
using JobIt.Runtime.Impl.JobScheduler;
using Unity.Jobs;
using UnityEngine;

namespace JobIt.Runtime.Abstract
{
    public abstract class UpdateJob<T> : MonoBehaviour, IScheduledJob where T : struct
    {
        private readonly List<Component> m_Owners = new List<Component>();
        private readonly Dictionary<Component, int> m_Indices = new Dictionary<Component, int>();
        private bool m_ContainersBuilt;
        private JobHandle m_Handle;
        private bool m_Scheduled;

        /// <summary>The registered owners, in the order of their data elements (owner i owns element i).</summary>
        protected IReadOnlyList<Component> OwnerList => m_Owners;

        /// <summary>Raised each time a scheduled job has completed, while its results still match OwnerList.</summary>
        protected event Action OnJobComplete;

        /// <summary>Order among the jobs of one phase: lower runs first.</summary>
        protected virtual int JobPriority => 0;

        int IScheduledJob.Priority => JobPriority;

        /// <summary>False skips scheduling this frame.</summary>
        public virtual bool CanRunJob => true;

        public bool IsDisposed { get; private set; }

        protected abstract void BuildNativeContainers();

        protected abstract JobHandle ScheduleJob(JobHandle dependency = default);

        protected abstract void AddJobData(T jobData);

        protected abstract void RemoveJobDataAndSwapBack(int index);

        protected abstract T ReadJobDataAtIndex(int index);

        /// <summary>Replaces an element's data; by default removes it and adds it again (it moves to the end).</summary>
        protected virtual void UpdateJobData(int index, T jobData)
        {
            var owner = m_Owners[index];
            RemoveAt(index);
            Append(owner, jobData);
        }

        protected virtual void DisposeLogic()
        {
        }

        protected virtual void CompleteJob()
        {
            if (m_Scheduled)
                m_Handle.Complete();
        }

        private void EnsureContainers()
        {
            if (m_ContainersBuilt)
                return;
            m_ContainersBuilt = true;
            IsDisposed = false;
            BuildNativeContainers();
        }

        /// <summary>Schedules the job over every registered element, unless the job cannot run now.</summary>
        public void StartJob()
        {
            if (IsDisposed || !CanRunJob)
                return;
            EnsureContainers();
            m_Handle = ScheduleJob(default);
            m_Scheduled = true;
        }

        /// <summary>Completes the job scheduled by StartJob.</summary>
        public void EndJob()
        {
            if (!m_Scheduled)
                return;
            CompleteJob();
            m_Scheduled = false;
            OnJobComplete?.Invoke();
        }

        internal bool Register(Component owner, T data)
        {
            if (owner == null || IsDisposed)
                return false;
            EnsureContainers();
            EndJob();
            if (m_Indices.TryGetValue(owner, out var index))
            {
                UpdateJobData(index, data);
                return false;
            }
            Append(owner, data);
            return true;
        }

        internal bool Withdraw(Component owner)
        {
            if (owner == null || !m_Indices.TryGetValue(owner, out var index))
                return false;
            EndJob();
            RemoveAt(index);
            return true;
        }

        internal bool UpdateData(Component owner, T data)
        {
            if (owner == null || !m_Indices.TryGetValue(owner, out var index))
                return false;
            EndJob();
            UpdateJobData(index, data);
            return true;
        }

        private void Append(Component owner, T data)
        {
            m_Indices[owner] = m_Owners.Count;
            m_Owners.Add(owner);
            AddJobData(data);
        }

        private void RemoveAt(int index)
        {
            var owner = m_Owners[index];
            RemoveJobDataAndSwapBack(index);
            var last = m_Owners.Count - 1;
            if (index != last)
            {
                m_Owners[index] = m_Owners[last];
                m_Indices[m_Owners[index]] = index;
            }
            m_Owners.RemoveAt(last);
            m_Indices.Remove(owner);
        }

        protected virtual void OnDestroy()
        {
            EndJob();
            if (m_ContainersBuilt)
                DisposeLogic();
            m_ContainersBuilt = false;
            IsDisposed = true;
            m_Owners.Clear();
            m_Indices.Clear();
            UpdateJobScheduler.Forget(this);
        }
    }
}
