/*
 * Describes a server-side external-URL layer that is off by default and carries free-form JSON
 * data, a refresh delay defaulting to 10 and a limit of 150 visible features.
 */
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace _Absorber.Core.Services.Definition
{
    [RegisterService(
        Lifetime = ServiceLifetime.Transient,
        ParentServiceType = typeof(ExternalUrlDefinition))]
    public partial class ActiveVectorLayerDefinition : ExternalUrlDefinition
    {
        public JObject Data { get; set; }
        public override ServiceAccessType ServiceAccess => ServiceAccessType.Server;

        public override bool OnByDefault => false;

        public float RefreshDelay { get; set; } = 10f;

        public int MaxVisibleFeatures { get; set; } = 150;
    }
}
