/*
 * Answers platform questions through static properties. A hook that runs before the first scene
 * loads raises the profiler's memory cap in debug builds outside the editor. The same hook records
 * whether the multiplayer role mask is exactly server. The dedicated-server check then combines
 * that flag with the Linux and Windows server player platforms.
 */
using JetBrains.Annotations;
using Unity.Multiplayer;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Rendering;

namespace _Absorber.Core.Testing
{
    [UsedImplicitly]
    public class PlatformUtils
    {
        private static bool _isServerMode;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        internal static void SetupDebugHooks()
        {
            if (Debug.isDebugBuild && !Application.isEditor)
            {
                Profiler.maxUsedMemory *= 8;
            }
            
            // This is an equality test rather than a flag test, so a mask that also holds other
            // roles, such as client, does not set server mode.
            if (MultiplayerRolesManager.ActiveMultiplayerRoleMask == MultiplayerRoleFlags.Server)
            {
                _isServerMode = true;
            }
        }
        
        public static bool IsDedicatedServer => GetIsDedicatedServer();
        public static bool IsRunningHeadless => GetIsHeadless();
        public static bool IsLegacyLicense => false;
        
        public static bool IsCalriniaRelease => true;
        
        public static bool IsInPrefabStage()
        {
            return false;
        }

        private static bool GetIsDedicatedServer()
        {
            return _isServerMode
                   || Application.platform == RuntimePlatform.LinuxServer
                   || Application.platform == RuntimePlatform.WindowsServer;
        }

        private static bool GetIsHeadless()
        {
            return Application.isBatchMode || SystemInfo.graphicsDeviceType == GraphicsDeviceType.Null;
        }

    }
}
