// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.GeneralSettings (model tracking SDK): scene-wide VisionLib settings.
using UnityEngine;
using Visometry.VisionLib.SDK.Core.API.Native;

namespace Visometry.VisionLib.SDK.Core
{
    public class GeneralSettings : MonoBehaviour
    {
        public VLSDK.LogLevel logLevel = VLSDK.LogLevel.Warning;
    }
}
