// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.MixedRealityDataProviderAttribute: declares the service type and platforms of a data provider.
using System;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace Microsoft.MixedReality.Toolkit
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class MixedRealityDataProviderAttribute : Attribute
    {
        public MixedRealityDataProviderAttribute(
            Type serviceInterfaceType,
            SupportedPlatforms runtimePlatforms,
            string name = "",
            string profilePath = "",
            string packageFolder = "MixedRealityToolkit",
            bool requiresProfile = false,
            SupportedUnityXRPipelines supportedUnityXRPipelines = (SupportedUnityXRPipelines)(-1))
        {
            ServiceInterfaceTypes = new[] { serviceInterfaceType };
            RuntimePlatforms = runtimePlatforms;
            Name = name;
            DefaultProfilePath = profilePath;
            PackageFolder = packageFolder;
            RequiresProfile = requiresProfile;
            SupportedUnityXRPipelines = supportedUnityXRPipelines;
        }

        public MixedRealityDataProviderAttribute(
            Type[] serviceInterfaceTypes,
            SupportedPlatforms runtimePlatforms,
            string name = "",
            string profilePath = "",
            string packageFolder = "MixedRealityToolkit",
            bool requiresProfile = false,
            SupportedUnityXRPipelines supportedUnityXRPipelines = (SupportedUnityXRPipelines)(-1))
            : this(serviceInterfaceTypes != null && serviceInterfaceTypes.Length > 0 ? serviceInterfaceTypes[0] : null,
                runtimePlatforms, name, profilePath, packageFolder, requiresProfile, supportedUnityXRPipelines)
        {
            ServiceInterfaceTypes = serviceInterfaceTypes;
        }

        public Type[] ServiceInterfaceTypes { get; }

        public SupportedPlatforms RuntimePlatforms { get; }

        public string Name { get; }

        public string DefaultProfilePath { get; }

        public string PackageFolder { get; }

        public bool RequiresProfile { get; }

        public SupportedUnityXRPipelines SupportedUnityXRPipelines { get; }
    }
}
