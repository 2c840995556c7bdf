// Stand-in for Unity.Netcode.SceneEventProgressStatus (Netcode for GameObjects): result of starting a network scene event.
namespace Unity.Netcode
{
    public enum SceneEventProgressStatus
    {
        None,
        Started,
        SceneNotLoaded,
        SceneEventInProgress,
        InvalidSceneName,
        SceneFailedVerification,
        InternalNetcodeError,
        SceneManagementNotEnabled,
        ServerOnlyAction
    }
}
