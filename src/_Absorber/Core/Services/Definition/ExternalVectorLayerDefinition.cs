/*
 * Configures a server-only vector layer backed by ExternalVectorLayerProvider and
 * ExternalSaveProvider, registered as a transient service under its two-provider base type.
 * StaticVectorLayerDefinition derives from it.
 */
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.IO;
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;

namespace _Absorber.Core.Services.Definition
{
    [RegisterService(Lifetime = ServiceLifetime.Transient, ParentServiceType = typeof(MultiProviderLayerDefinition<ExternalVectorLayerProvider, ExternalSaveProvider>))]
    public partial class ExternalVectorLayerDefinition : MultiProviderLayerDefinition<ExternalVectorLayerProvider, ExternalSaveProvider>
    {
        public override ServiceAccessType ServiceAccess => ServiceAccessType.Server;

        /// <summary>
        /// Defaults to 150, the same default as ActiveVectorLayerDefinition.
        /// </summary>
        public int MaxVisibleFeatures { get; set; } = 150;
    }
}
