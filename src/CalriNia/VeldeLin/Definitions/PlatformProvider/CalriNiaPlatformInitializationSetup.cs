/*
 * Platform setup asset holding stream connection info, the device name and model, and bandwidth
 * presets for each stream codec. GetBandwidthOptions looks up the presets for the codec that a
 * live connection reports.
 */
using CalriNia.VeldeLin.Core.Platform;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.PlatformProvider
{
    [CreateAssetMenu(menuName = "Arvex/Services/Platform Provider/Platform Initialization Setup", fileName = "ArvexPlatformProviderConfiguration", order = 2)]
    public class CalriNiaPlatformInitializationSetup : ScriptableObject
    {
        public StreamConnectionInfo StreamConnectionInfo;

        [SerializeField] string _deviceName;
        [SerializeField] DeviceModel _deviceModel;
        

        [SerializeField] private List<IsarBandwidthConfig> _isarBandwidthConfigs = new List<IsarBandwidthConfig>();

        public DeviceModel DeviceModel => _deviceModel;
        public string DeviceName => _deviceName;

        public List<IsarBandwidthData> GetBandwidthOptions(Isar.Native.IsarConnectionInfo streamConnectionInfo)
        {
           var codec = streamConnectionInfo.codecInUse;
           var depthEnabled = streamConnectionInfo.renderConfig.depthEnabled;

            var list = new List<IsarBandwidthData>();

            // Takes the first config whose codec matches, so any later entries with the same codec
            // are ignored, and BandwidthType plays no part in the match. With no match the result
            // is null, not an empty list.
            list = _isarBandwidthConfigs.FirstOrDefault(x => x.IsarEncoders == codec)?.IsarBandwidthOptions;
            // When the render config reports depth as 1, the depth-buffer list of that same config
            // replaces the plain one.
            if (depthEnabled == 1)
            {
                list = _isarBandwidthConfigs.FirstOrDefault(x => x.IsarEncoders == codec)?.IsarBandwidthOptionsWithDepthBuffer;
            }
           // This is the config's own list instance, so a caller that modifies it changes the
           // asset's data.
           return list;
        }
    }

    [System.Serializable]
    public class IsarBandwidthConfig
    {
        public BandwidthType BandwidthType;
        public Calrinia.Stream.CodecType IsarEncoders = Calrinia.Stream.CodecType.H264;
        public List<IsarBandwidthData> IsarBandwidthOptions = new List<IsarBandwidthData>();
        public List<IsarBandwidthData> IsarBandwidthOptionsWithDepthBuffer = new List<IsarBandwidthData>();
    }

    [System.Serializable]
    public class IsarBandwidthData
    {
        public string IsarBandwidthName;
        public long IsarBandwidthValue;
    }
}
