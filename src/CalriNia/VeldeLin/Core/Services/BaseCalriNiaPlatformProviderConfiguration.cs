/*
 * An asset that names the ICalriNiaPlatformProvider class to instantiate at runtime.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Order 1 is the lowest among the shown service configuration menu entries, so this one sorts
    /// first.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/CalnoDex/Default Service Configurations/Platform Provider",
                     fileName = "DefaultCalriNiaPlatformProviderConfiguration", order = 1)]
    public class BaseCalriNiaPlatformProviderConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// Flat dropdown of ICalriNiaPlatformProvider implementers.
        /// </summary>
        [Implements(typeof(ICalriNiaPlatformProvider), TypeGrouping.None)]
        [SerializeField] [Tooltip("Platform Provider Class to instantiate at runtime.")]
        private SystemType _platformProviderImplementation;

        /// <summary>
        /// Read-only outside this class because of the private setter.
        /// </summary>
        public SystemType PlatformProviderImplementation
        {
            get => _platformProviderImplementation;
            private set => _platformProviderImplementation = value;
        }
    }
}
