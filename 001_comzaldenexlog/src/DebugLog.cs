/*
 * Wraps Unity's log, error and warning calls so that, without the LOG_ENABLED symbol, every call
 * and its argument evaluation are removed at compile time.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
namespace com.zaldenex.log
{
    public class DebugLog
    {
        [Conditional("LOG_ENABLED")]
        static public void Log(object message)
        {
            Debug.Log(message);
        }

        [Conditional("LOG_ENABLED")]
        static public void Error(object message)
        {
            Debug.LogError(message);
        }

        [Conditional("LOG_ENABLED")]
        static public void Warning(object message)
        {
            Debug.LogWarning(message);
        }
    }

}
