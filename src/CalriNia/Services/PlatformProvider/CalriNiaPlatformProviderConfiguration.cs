using CalriNia.VeldeLin.Core.Services;
using UnityEngine;

namespace CalriNia.Services.PlatformProvider
{
    /// <summary>
    /// Configuration Profile for the <see cref="ICalriNiaPlatformProvider"/> Service.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Platform Provider/Platform Provider Configuration", fileName = "CalriNiaPlatformProviderConfiguration", order = 1)]
    internal class CalriNiaPlatformProviderConfiguration : BaseCalriNiaPlatformProviderConfiguration
    {
    }
}
