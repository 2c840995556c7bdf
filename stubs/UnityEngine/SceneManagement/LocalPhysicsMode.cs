// Stand-in for Unity's UnityEngine.SceneManagement.LocalPhysicsMode (core module).
using System;

namespace UnityEngine.SceneManagement
{
    [Flags]
    public enum LocalPhysicsMode
    {
        None = 0,
        Physics2D = 1,
        Physics3D = 2
    }
}
