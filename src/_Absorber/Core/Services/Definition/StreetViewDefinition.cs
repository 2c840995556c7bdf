/*
 * Adds a Signature string to ExternalUrlDefinition, defaulting to empty, and registers it as a
 * transient service under that parent type.
 */
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;

namespace _Absorber.Core.Services.Definition
{
    [RegisterService(Lifetime = ServiceLifetime.Transient, ParentServiceType = typeof(ExternalUrlDefinition))]
    [UsedImplicitly]
    public partial class StreetViewDefinition : ExternalUrlDefinition
    {
        public string Signature { get; set; } = string.Empty;
    }
}
