// Stand-in for Unity's UnityEngine.SceneManagement.CreateSceneParameters (core module).
namespace UnityEngine.SceneManagement
{
    public struct CreateSceneParameters
    {
        public LocalPhysicsMode localPhysicsMode;

        public CreateSceneParameters(LocalPhysicsMode physicsMode) { localPhysicsMode = physicsMode; }
    }
}
