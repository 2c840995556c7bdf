// Output of the [AbsLog] logger generator: the class's own Logger.
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.MRTK2App.Utility
{
    public partial class MrtkXRInjector
    {
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<MrtkXRInjector>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Recreated when it was already built, so a logger from an earlier play session is not reused.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<MrtkXRInjector>());
        }
    }
}
