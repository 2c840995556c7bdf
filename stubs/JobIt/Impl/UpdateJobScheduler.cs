// Stand-in for JobIt.Runtime.Impl.JobScheduler.UpdateJobScheduler (JobIt job scheduler): creates one job object per job type
// on a hidden scheduler GameObject and runs the registered jobs each frame in priority order
// (UpdateToUpdate jobs in Update, LateUpdateToLateUpdate jobs in LateUpdate).
using System;
using System.Collections.Generic;
using System.Linq;
using JobIt.Runtime.Abstract;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JobIt.Runtime.Impl.JobScheduler
{
    public static class UpdateJobScheduler
    {
        private static readonly Dictionary<Type, MonoBehaviour> Jobs = new Dictionary<Type, MonoBehaviour>();
        private static GameObject _host;

        public static bool Register<TJob, TData>(Component from, TData data) where TJob : UpdateJob<TData> where TData : struct =>
            GetOrCreate<TJob, TData>().Register(from, data);

        public static bool Withdraw<TJob, TData>(Component from) where TJob : UpdateJob<TData> where TData : struct =>
            Find<TJob>() is { } job && job.Withdraw(from);

        public static bool UpdateJobData<TJob, TData>(Component owner, TData data) where TJob : UpdateJob<TData> where TData : struct =>
            Find<TJob>() is { } job && job.UpdateData(owner, data);

        /// <summary>The job object of this type, made on first use (its settings hold before any owner registers).</summary>
        public static TJob GetJobObject<TJob, TData>() where TJob : UpdateJob<TData> where TData : struct => GetOrCreate<TJob, TData>();

        private static TJob Find<TJob>() where TJob : MonoBehaviour =>
            Jobs.TryGetValue(typeof(TJob), out var job) && job != null ? (TJob)job : null;

        private static TJob GetOrCreate<TJob, TData>() where TJob : UpdateJob<TData> where TData : struct
        {
            var job = Find<TJob>();
            if (job != null)
                return job;
            if (_host == null)
            {
                _host = new GameObject("[JobIt] UpdateJobScheduler");
                _host.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(_host);
                _host.AddComponent<UpdateJobRunner>();
            }
            job = _host.AddComponent<TJob>();
            Jobs[typeof(TJob)] = job;
            return job;
        }

        internal static void Forget(MonoBehaviour job)
        {
            foreach (var pair in Jobs.Where(p => p.Value == job).ToList())
                Jobs.Remove(pair.Key);
        }

        internal static IEnumerable<MonoBehaviour> ActiveJobs => Jobs.Values.Where(j => j != null).ToList();
    }
}
