/*
 * Typed service contract layered on the untyped IService. The untyped Definition and
 * InitializeService are implemented explicitly here and forward to their typed counterparts, so an
 * implementing class only supplies the typed members.
 */
using System;
using System.Threading;
using _Absorber.Core.Services.Definition;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Services.Abstract {
    public interface IService<T> : IService where T : ServiceDefinition {
        new T Definition { get; protected set; }
        
        public UniTask InitializeService(T definition, CancellationToken token = default);
        
        ServiceDefinition IService.Definition => Definition;

        /// <summary>
        /// Stores the definition before typed initialization starts. A definition of any other type
        /// throws an ArgumentException naming both types.
        /// </summary>
        UniTask IService.InitializeService(ServiceDefinition definition, CancellationToken token) {
            if (definition is T serviceDefinition) {
                Definition = serviceDefinition;
                return InitializeService(serviceDefinition, token);
            }
            
            throw new ArgumentException($"Tried to Load definition of type {definition.GetType()} but expected {typeof(T)}");
        }
    }
}
