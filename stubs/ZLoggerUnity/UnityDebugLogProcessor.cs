// Stand-in for ZLogger.Unity's log processor (ZLogger's Unity console sink): formats each entry and hands it to UnityEngine.Debug at the matching level.
using System.Buffers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace ZLogger.Unity
{
    internal sealed class UnityDebugLogProcessor : IAsyncLogProcessor
    {
        private readonly IZLoggerFormatter _formatter;

        public UnityDebugLogProcessor(ZLoggerUnityDebugOptions options)
        {
            _formatter = options.CreateFormatter();
        }

        public void Post(IZLoggerEntry log)
        {
            try
            {
                var buffer = new ArrayBufferWriter<byte>();
                log.FormatUtf8(buffer, _formatter);
                var message = Encoding.UTF8.GetString(buffer.WrittenSpan);
                var exception = log.LogInfo.Exception;
                if (exception != null) message += "\n" + exception;
                switch (log.LogInfo.LogLevel)
                {
                    case LogLevel.Critical:
                    case LogLevel.Error:
                        UnityEngine.Debug.LogError(message);
                        break;
                    case LogLevel.Warning:
                        UnityEngine.Debug.LogWarning(message);
                        break;
                    case LogLevel.None:
                        break;
                    default:
                        UnityEngine.Debug.Log(message);
                        break;
                }
            }
            finally
            {
                log.Return();
            }
        }

        public ValueTask DisposeAsync() => default;
    }
}
