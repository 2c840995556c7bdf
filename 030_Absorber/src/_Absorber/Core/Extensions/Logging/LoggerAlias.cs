// The [AbsLog] logger code in the Absorber files names ILogger where both UnityEngine and
// Microsoft.Extensions.Logging are imported; it means the ZLog (Microsoft.Extensions.Logging) logger.
global using ILogger = Microsoft.Extensions.Logging.ILogger;
