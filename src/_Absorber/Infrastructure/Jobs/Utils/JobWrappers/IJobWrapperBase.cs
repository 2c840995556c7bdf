/*
 * Disposable wrapper that registers with a job and withdraws from it.
 */
using System;
using UnityEngine.Jobs;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    public interface IJobWrapperBase : IDisposable
    {
        void RegisterToJob();

        void WithdrawFromJob();
    }
}
