/*
 * Job wrapper that also exposes a readable and writable network location.
 */
using System;
using _Absorber.Core.Network.Primatives;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    public interface IPositioningJobWrapper : IJobWrapperBase, IDisposable
    {
        public NetworkLocation Location { get; set; }
    }
}
