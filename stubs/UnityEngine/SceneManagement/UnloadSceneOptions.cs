// Stand-in for Unity's UnityEngine.SceneManagement.UnloadSceneOptions (core module).
using System;

namespace UnityEngine.SceneManagement
{
    [Flags]
    public enum UnloadSceneOptions
    {
        None = 0,
        UnloadAllEmbeddedSceneObjects = 1
    }
}
