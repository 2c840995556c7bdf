// Own code (gap): the component-side shorthand the project calls (`component.Register<TJob, TData>(data)`,
// `component.Withdraw<TJob, TData>()`); both hand the component to JobIt's UpdateJobScheduler.
using JobIt.Runtime.Abstract;
using JobIt.Runtime.Impl.JobScheduler;
using UnityEngine;

namespace _Absorber.Core.Jobs.Extensions.Utils
{
    public static class JobRegistrationExtensions
    {
        public static bool Register<TJob, TData>(this Component owner, TData data) where TJob : UpdateJob<TData> where TData : struct =>
            UpdateJobScheduler.Register<TJob, TData>(owner, data);

        public static bool Withdraw<TJob, TData>(this Component owner) where TJob : UpdateJob<TData> where TData : struct =>
            UpdateJobScheduler.Withdraw<TJob, TData>(owner);
    }
}
