// Stand-in for Rewired: a player whose buttons and axes, by action id, are the states that the host feeds through ReInput.
using System.Collections.Generic;

namespace Rewired
{
    public class Player
    {
        public class ControllerHelper
        {
            public class MapHelper
            {
                public ControllerMapEnabler mapEnabler { get; } = new ControllerMapEnabler();
                public ControllerMapLayoutManager layoutManager { get; } = new ControllerMapLayoutManager();
            }

            /// <summary>The host's input is a keyboard, so the keyboard is assigned until the host says otherwise.</summary>
            public bool hasKeyboard { get; set; } = true;
            public MapHelper maps { get; } = new MapHelper();
        }

        /// <summary>Seconds a button is held before GetButtonLongPressDown, Rewired's default.</summary>
        public const float LongPressTime = 1f;

        private readonly HashSet<int> held = new HashSet<int>();
        private readonly HashSet<int> down = new HashSet<int>();
        private readonly HashSet<int> up = new HashSet<int>();
        private readonly HashSet<int> longPressDown = new HashSet<int>();
        private readonly Dictionary<int, float> heldTime = new Dictionary<int, float>();
        private readonly Dictionary<int, float> axes = new Dictionary<int, float>();

        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get; } = new ControllerHelper();

        public Player(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        /// <summary>True while the action is held, or while its axis is off zero.</summary>
        public bool GetButton(int actionId)
        {
            return held.Contains(actionId) || GetAxis(actionId) != 0f;
        }

        public bool GetButtonDown(int actionId)
        {
            return down.Contains(actionId);
        }

        public bool GetButtonUp(int actionId)
        {
            return up.Contains(actionId);
        }

        /// <summary>True in the one frame in which the held time of the action reaches LongPressTime.</summary>
        public bool GetButtonLongPressDown(int actionId)
        {
            return longPressDown.Contains(actionId);
        }

        public bool GetAnyButton()
        {
            return held.Count > 0;
        }

        public bool GetAnyButtonDown()
        {
            return down.Count > 0;
        }

        public float GetAxis(int actionId)
        {
            return axes.TryGetValue(actionId, out float value) ? value : 0f;
        }

        internal void Press(int actionId)
        {
            if (held.Add(actionId))
            {
                down.Add(actionId);
                heldTime[actionId] = 0f;
            }
        }

        internal void Release(int actionId)
        {
            if (held.Remove(actionId))
            {
                up.Add(actionId);
                heldTime.Remove(actionId);
            }
        }

        internal void SetAxis(int actionId, float value)
        {
            if (value == 0f)
            {
                axes.Remove(actionId);
            }
            else
            {
                axes[actionId] = value < -1f ? -1f : value > 1f ? 1f : value;
            }
        }

        /// <summary>
        /// Ends the frame: this frame's presses and releases stop counting as Down and Up, and the
        /// held buttons age by the frame's time, a long press counting in the next frame.
        /// </summary>
        internal void EndFrame(float unscaledDeltaTime)
        {
            down.Clear();
            up.Clear();
            longPressDown.Clear();
            foreach (int actionId in held)
            {
                float before = heldTime[actionId];
                float after = before + unscaledDeltaTime;
                heldTime[actionId] = after;
                if (before < LongPressTime && after >= LongPressTime)
                {
                    longPressDown.Add(actionId);
                }
            }
        }
    }
}
