// Output of the [AbsLog] logger generator: the class's own Logger.
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.Core.Singleton
{
    public partial class MonoBehaviourSingleton<T>
    {
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<MonoBehaviourSingleton<T>>());
    }
}
