/*
 * Stores the definition given to InitializeService and marks the service Initialized, completing
 * at once. Definition, State and Priority are plain settable properties, and StateChanged is a
 * virtual event for subclasses to raise.
 */
using System;
using System.Threading;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using Cysharp.Threading.Tasks;

namespace _Absorber.Infrastructure.Maps.Services.Abstract
{
    public abstract class BaseService<TLayerDefinition> : IService<TLayerDefinition>
            where TLayerDefinition : ServiceDefinition
        {

            public virtual UniTask InitializeService(TLayerDefinition definition, CancellationToken token = default)
            {
                // Nothing is checked here, so a null definition is stored as is.
                Definition = definition;
                // State is set directly, so this base initialization does not raise StateChanged.
                State = ServiceState.Initialized;
                return UniTask.CompletedTask;
            }

            public TLayerDefinition Definition { get; set; }

            public virtual ServiceState State { get; set; }

            public int Priority { get; set; }
            
            public virtual event Action<ServiceDefinition, ServiceState> StateChanged;
        }
}
