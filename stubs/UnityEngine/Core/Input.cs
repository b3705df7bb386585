// Stand-in for the game engine: keyboard and mouse as the host feeds them (keys pressed count for one frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        /// <summary>The mouse position; the host may set it.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>For the host: the key counts as pressed down during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        internal static void EndFrame()
        {
            pressed.Clear();
        }

        internal static void Reset()
        {
            pressed.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
