// Stand-in for Unity's UnityEngine.RuntimeInitializeLoadType (core module): when the host runs a [RuntimeInitializeOnLoadMethod].
namespace UnityEngine
{
    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad = 0,
        BeforeSceneLoad = 1,
        AfterAssembliesLoaded = 2,
        BeforeSplashScreen = 3,
        SubsystemRegistration = 4
    }
}
