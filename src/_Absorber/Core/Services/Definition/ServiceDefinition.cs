/*
 * Base class for service definitions, holding the service type and name. By default it gives
 * client access, is on by default and is labelled with its runtime class name, and subclasses can
 * override each of these. JSON goes through ServiceDefinitionConverter.
 */
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;

namespace _Absorber.Core.Services.Definition
{
    [Serializable]
    [JsonConverter(typeof(ServiceDefinitionConverter))]
    public abstract class ServiceDefinition : IServiceDefinition
    {
        public ServiceProvider.ServiceType Type { get; set; }

        public string ServiceName { get; set; }

        public virtual ServiceAccessType ServiceAccess => ServiceAccessType.Client;

        public virtual bool OnByDefault => true;

        /// <summary>
        /// Example: a StreetViewDefinition instance is labelled "StreetViewDefinition".
        /// </summary>
        public virtual string Label => GetType().Name;

        public override string ToString()
        {
            return $"Service: {Type}\nName: {ServiceName}\n";
        }
    }

}
