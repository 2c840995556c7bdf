/*
 * Two enums for an overlay window: which tab is shown, and how much of the screen the window
 * fills. None sits mid-list at value 8, so the default tab value is ServerStatus.
 */
namespace CalriNia.ARES.Systems.IsarIntegration
{
    public enum IsarOverlayTabType
    {
        ServerStatus,
        LiveStream,
        ConnectionQRCode,
        About,
        SceneView,
        Settings,
        Diagnostics,
        Exit,
        None,
        LiveXRStream,
        DepthBuffer,
        SpectatorView,
        Licensing
    }

    public enum IsarOverLayWindowFullscreenMode
    {
        Default,
        HalfFullScreen,
        Fullscreen
    }
}
