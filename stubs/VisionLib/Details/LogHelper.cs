// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.Details.LogHelper (model tracking SDK): log messages with the VisionLib prefix.
using System;
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core.Details
{
    public static class LogHelper
    {
        public static void LogError(string message, UnityEngine.Object context = null) => Debug.LogError("[vlUnitySDK] " + message, context);

        public static void LogWarning(string message, UnityEngine.Object context = null) => Debug.LogWarning("[vlUnitySDK] " + message, context);

        public static void LogException(Exception exception, UnityEngine.Object context = null) => Debug.LogException(exception, context);
    }
}
