/*
 * Thin extension-method wrappers over the engine's console logging.
 */
using System;
using UnityEngine;

namespace Magic.Helpers
{
    /// <summary>
    /// The game's logs, through the engine's console.
    /// </summary>
    public static class MagicDebug
    {
        public static void DebugLogError(this object message, object context = null)
        {
            // A context that is not a UnityEngine.Object becomes null, so no object is linked in
            // the console.
            Debug.LogError(message, context as UnityEngine.Object);
        }

        public static void DebugLogException(this Exception exception, object context = null)
        {
            Debug.LogException(exception, context as UnityEngine.Object);
        }
    }
}
