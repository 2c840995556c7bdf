// Output of the [AbsLog] logger generator: the Logger over the class's own lazy logger.
namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.VideoStream
{
    public partial class DeviceVideoAssetMenuItem
    {
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Recreated when it was already built, so a logger from an earlier play session is not reused.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(() => _Absorber.Core.Extensions.Logging.ZLog.GetLogger<DeviceVideoAssetMenuItem>());
        }
    }
}
