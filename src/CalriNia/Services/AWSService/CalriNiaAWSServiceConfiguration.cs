/*
 * Serves as a Unity asset that holds the inspector settings for the AWS cloud service: which
 * ICalriNiaAWSService implementation to create at runtime, a root directory name and an S3 region.
 * The base class reads the implementation type and directory name through the overridden
 * properties. Callers turn the serialized S3Region enum into an AWS SDK endpoint by calling
 * GetRegion.
 */
using CalriNia.VeldeLin.Core.Services;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Services.AWSService
{
    /// <summary>
    /// Provides a configuration for the application.
    /// </summary>
    [CreateAssetMenu(
        fileName = "CalriNiaAWSServiceConfiguration",
        menuName = "CalriNia/Services/AWS Service/AWS Service Configuration",
        order = 19)]
    public class CalriNiaAWSServiceConfiguration : BaseCalriNiaCustomCloudServiceConfiguration
    {
        /// <summary>
        /// Only types implementing ICalriNiaAWSService can be picked in the inspector; the base
        /// class exposes the choice through CustomCloudServiceImplementation.
        /// </summary>
        [SerializeField]
        [Tooltip("AWS cloud service type to instantiate at runtime.")]
        [Implements(typeof(ICalriNiaAWSService), TypeGrouping.None)]
        private SystemType _customCloudServiceImplementation;

        /// <inheritdoc/>
        public override SystemType CustomCloudServiceImplementation => this._customCloudServiceImplementation;

        /// <summary>
        /// Backing value for RootDirectoryName, set in the inspector; the property returns it
        /// unchanged, with no default or check.
        /// </summary>
        [SerializeField]
        private string _rootDirectoryName;

        /// <inheritdoc/>
        public override string RootDirectoryName => this._rootDirectoryName;

        /// <summary>
        /// Public and serialized, so it can be set in the inspector or from code; new assets start
        /// at EUCentral1, the same value GetRegion falls back to.
        /// </summary>
        [SerializeField]
        public AWSRegion S3Region = AWSRegion.EUCentral1;

        /// <summary>
        /// Maps S3Region to the matching RegionEndpoint one case at a time, each enum member
        /// returning the endpoint of the same name; for example, AWSRegion.USWest2 gives
        /// RegionEndpoint.USWest2.
        /// </summary>
        public Amazon.RegionEndpoint GetRegion()
        {
            switch (S3Region)
            {
                case AWSRegion.USEast1:
                    return Amazon.RegionEndpoint.USEast1;
                case AWSRegion.USEast2:
                    return Amazon.RegionEndpoint.USEast2;
                case AWSRegion.USWest1:
                    return Amazon.RegionEndpoint.USWest1;
                case AWSRegion.USWest2:
                    return Amazon.RegionEndpoint.USWest2;
                case AWSRegion.EUNorth1:
                    return Amazon.RegionEndpoint.EUNorth1;
                case AWSRegion.EUWest1:
                    return Amazon.RegionEndpoint.EUWest1;
                case AWSRegion.EUWest2:
                    return Amazon.RegionEndpoint.EUWest2;
                case AWSRegion.EUWest3:
                    return Amazon.RegionEndpoint.EUWest3;
                case AWSRegion.EUCentral1:
                    return Amazon.RegionEndpoint.EUCentral1;
                case AWSRegion.EUSouth1:
                    return Amazon.RegionEndpoint.EUSouth1;
                case AWSRegion.APEast1:
                    return Amazon.RegionEndpoint.APEast1;
                case AWSRegion.APNortheast1:
                    return Amazon.RegionEndpoint.APNortheast1;
                case AWSRegion.APNortheast2:
                    return Amazon.RegionEndpoint.APNortheast2;
                case AWSRegion.APNortheast3:
                    return Amazon.RegionEndpoint.APNortheast3;
                case AWSRegion.APSouth1:
                    return Amazon.RegionEndpoint.APSouth1;
                case AWSRegion.APSoutheast1:
                    return Amazon.RegionEndpoint.APSoutheast1;
                case AWSRegion.APSoutheast2:
                    return Amazon.RegionEndpoint.APSoutheast2;
                case AWSRegion.SAEast1:
                    return Amazon.RegionEndpoint.SAEast1;
                case AWSRegion.USGovCloudEast1:
                    return Amazon.RegionEndpoint.USGovCloudEast1;
                case AWSRegion.USGovCloudWest1:
                    return Amazon.RegionEndpoint.USGovCloudWest1;
                case AWSRegion.CNNorth1:
                    return Amazon.RegionEndpoint.CNNorth1;
                case AWSRegion.CNNorthWest1:
                    return Amazon.RegionEndpoint.CNNorthWest1;
                case AWSRegion.CACentral1:
                    return Amazon.RegionEndpoint.CACentral1;
                case AWSRegion.MESouth1:
                    return Amazon.RegionEndpoint.MESouth1;
                case AWSRegion.AFSouth1:
                    return Amazon.RegionEndpoint.AFSouth1;
                // Any AWSRegion value without a case above, such as an integer cast to the enum
                // outside the listed members, resolves to EUCentral1 rather than throwing.
                default:
                    return Amazon.RegionEndpoint.EUCentral1;
            }
        }
    }
}
