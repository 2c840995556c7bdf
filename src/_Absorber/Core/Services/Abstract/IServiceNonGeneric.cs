using System;
using System.Threading;
using _Absorber.Core.Services.Definition;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Services.Abstract
{
    /// <summary>
    /// Untyped service contract that the loader and the service registry work with: a service is
    /// created, given a priority, initialised from its definition and then reports its state.
    /// IService&lt;T&gt; implements Definition and InitializeService by checking the definition type.
    /// </summary>
    public interface IService
    {
        ServiceDefinition Definition { get; }

        ServiceState State { get; set; }

        /// <summary>
        /// Order among services of the same ServiceType: the first loaded definition gets 0.
        /// </summary>
        int Priority { get; set; }

        event Action<ServiceDefinition, ServiceState> StateChanged;

        UniTask InitializeService(ServiceDefinition definition, CancellationToken token = default);
    }
}
