// Stand-in for Unity's UnityEngine.ILogHandler (core module): where log lines go.
using System;

namespace UnityEngine
{
    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);

        void LogException(Exception exception, Object context);
    }
}
