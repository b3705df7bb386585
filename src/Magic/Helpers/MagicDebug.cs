using System;
using UnityEngine;

namespace Magic.Helpers
{
    /// <summary>
    /// The game's logs, through the engine's console.
    /// </summary>
    public static class MagicDebug
    {
        public static void DebugLogError(object message, UnityEngine.Object context = null)
        {
            Debug.LogError(message, context);
        }

        public static void DebugLogException(this Exception exception, UnityEngine.Object context = null)
        {
            Debug.LogException(exception, context);
        }
    }
}
