/*
 * Bundles, for inspector editing, one supported GUI platform with a CalnoDexConfiguration asset
 * and an MRTK configuration profile. It is a plain serializable class rather than an asset, so its
 * data lives inside whichever Unity object serializes it. Read-only properties expose three of its
 * four fields.
 */
namespace CalriNia.VeldeLin.Core.Application
{
    using System;
    using CalriNia.VeldeLin.Utilities.PlatformUtils;
    using Microsoft.MixedReality.Toolkit;
    using UnityEngine;
    using GUIPlatformParameters = CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters;

    /// <summary>
    /// Holds the Application Configuration as a Scriptable Object and the global Settings of the MRTK (including Services)
    /// </summary>
    [Serializable]
    public class ApplicationConfigurationContainer
    {
        [SerializeField] private string _name;
        [SerializeField] private GUIPlatformParameters _supportedPlatform;
        [SerializeField] private CalnoDexConfiguration _calnoDexConfiguration;
        [SerializeField] private MixedRealityToolkitConfigurationProfile _MRTKConfiguration;

        public GUIPlatformParameters SupportedPlatform => _supportedPlatform;
        /// <summary>
        /// The property and field names differ, but both refer to the same CalnoDexConfiguration
        /// asset.
        /// </summary>
        public CalnoDexConfiguration VeldeLinConfiguration => _calnoDexConfiguration;
        public MixedRealityToolkitConfigurationProfile MRTKConfiguration => _MRTKConfiguration;
    }
}
