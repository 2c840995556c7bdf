using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;

namespace _Absorber.Core.Services.Definition
{
    [RegisterService(Lifetime = ServiceLifetime.Transient, ParentServiceType = typeof(ServiceDefinition))]
    public partial class RssFeedDefinition : ServiceDefinition
    {
        /// <summary>
        ///     The URL to the RSS feed.
        /// </summary>
        public string Url { get; set; } = string.Empty;

        /// <summary>
        ///     Frequency rate in milliseconds at which to query the RSS feed for new data
        /// </summary>
        public float? IntervalMilliseconds { get; set; }
    }
}
