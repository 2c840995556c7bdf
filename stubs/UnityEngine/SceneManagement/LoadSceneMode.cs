// Stand-in for Unity's UnityEngine.SceneManagement.LoadSceneMode (core module).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
