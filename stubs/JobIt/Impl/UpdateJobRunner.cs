// Stand-in helper of the JobIt job scheduler: the component that drives the scheduled jobs once per frame.
using System;
using System.Linq;
using JobIt.Runtime.Abstract;
using UnityEngine;

namespace JobIt.Runtime.Impl.JobScheduler
{
    [DefaultExecutionOrder(-1000)]
    internal sealed class UpdateJobRunner : MonoBehaviour
    {
        private void Update() => Run(typeof(UpdateToUpdateJob<>));

        private void LateUpdate() => Run(typeof(LateUpdateToLateUpdateJob<>));

        /// <summary>For each job of the phase, lowest priority first: complete last frame's run, then schedule this frame's.</summary>
        private static void Run(Type phase)
        {
            var jobs = UpdateJobScheduler.ActiveJobs
                .Where(j => IsPhase(j.GetType(), phase))
                .OfType<IScheduledJob>()
                .OrderBy(j => j.Priority)
                .ToList();
            foreach (var job in jobs)
            {
                try
                {
                    job.EndJob();
                    job.StartJob();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static bool IsPhase(Type type, Type phase)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == phase)
                    return true;
            return false;
        }
    }
}
