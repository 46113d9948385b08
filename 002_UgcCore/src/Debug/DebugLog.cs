/*
 * Forwards messages to Unity's console at log, error and warning level. Every method is
 * Conditional on LOG_ENABLED, so calls and their argument evaluation are removed unless that
 * symbol is defined.
 */
using System.Diagnostics;
using UnityEngine;

namespace UgcCore.Debug
{
    internal static class DebugLog
    {
        [Conditional("LOG_ENABLED")]
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        [Conditional("LOG_ENABLED")]
        internal static void Error(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        [Conditional("LOG_ENABLED")]
        internal static void Warning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }
}
