/*
 * Global flag for whether the content scene is loaded. Setting IsSceneLoaded always raises
 * SceneStateChanged, even when the value does not change.
 */
using System;

namespace _Absorber.Core.Managers.Scene
{
    public static class SceneState
    {
        public const string ContentSceneName = "AbsorberMain";
        public const string UIClientSceneName = "UIClientScene";

        private static bool _isSceneLoaded = false;
        public static event Action<bool> SceneStateChanged;

        public static bool IsSceneLoaded
        {
            get => _isSceneLoaded;
            set
            {
                _isSceneLoaded = value;
                SceneStateChanged?.Invoke(_isSceneLoaded);
            }
        }
    }
}
