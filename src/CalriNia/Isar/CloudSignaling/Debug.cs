/*
 * Routes log and assertion messages in this namespace to the Unity console. A failed assertion
 * logs an error, then breaks into the debugger if one is attached; otherwise execution continues.
 */
using System.Diagnostics;
using UnityEngine;


namespace CalriNia.Isar.CloudSignaling
{
    /// <summary>
    /// Being named Debug, this class wins over UnityEngine.Debug for unqualified calls inside this
    /// namespace, so the calls below spell out the Unity type in full.
    /// </summary>
    internal static class Debug
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void LogError(string message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public static void Assert(bool condition)
        {
            if (condition)
            {
                return;
            }

            LogError("Assertion failed");

            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        public static void Assert(bool condition, string message)
        {
            if (condition)
            {
                return;
            }

            LogError(message);

            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }
    }
}
