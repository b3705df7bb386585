// Stand-in for Rewired: a player whose buttons and axes, by action id, are the states that the host feeds through ReInput.
using System.Collections.Generic;

namespace Rewired
{
    public class Player
    {
        public class ControllerHelper
        {
            /// <summary>The player's maps: one keyboard and one joystick map in each map category of the input setup, empty until bound.</summary>
            public class MapHelper
            {
                private readonly List<ControllerMap> maps = new List<ControllerMap>();

                public MapHelper()
                {
                    AddCategory(0);
                    mapEnabler = new ControllerMapEnabler(maps);
                    layoutManager = new ControllerMapLayoutManager(maps, mapEnabler);
                }

                public ControllerMapEnabler mapEnabler { get; }
                public ControllerMapLayoutManager layoutManager { get; }

                internal void AddCategory(int categoryId)
                {
                    if (!maps.Exists(m => m.categoryId == categoryId))
                    {
                        maps.Add(new ControllerMap(ControllerType.Keyboard, categoryId));
                        maps.Add(new ControllerMap(ControllerType.Joystick, categoryId));
                    }
                }

                public ControllerMap GetFirstMapInCategory(ControllerType controllerType, int controllerId, int categoryId)
                {
                    return maps.Find(m => m.controllerType == controllerType && m.categoryId == categoryId);
                }

                public IEnumerable<ControllerMap> GetAllMaps(ControllerType controllerType)
                {
                    return maps.FindAll(m => m.controllerType == controllerType);
                }
            }

            /// <summary>The host's input is a keyboard, so the keyboard is assigned until the host says otherwise.</summary>
            public bool hasKeyboard { get; set; } = true;
            public MapHelper maps { get; } = new MapHelper();
        }

        /// <summary>Seconds a button is held before GetButtonLongPressDown, Rewired's default.</summary>
        public const float LongPressTime = 1f;

        private readonly HashSet<int> held = new HashSet<int>();
        private readonly HashSet<int> down = new HashSet<int>();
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
                heldTime.Remove(actionId);
            }
        }

        /// <summary>
        /// An element of a controller goes down or up: each enabled binding on it presses or
        /// releases its action, a negative binding pushing the action's axis to -1 and a positive
        /// one to +1.
        /// </summary>
        internal void SetElement(ControllerType controllerType, int elementIdentifierId, bool pressed)
        {
            foreach (ControllerMap map in controllers.maps.GetAllMaps(controllerType))
            {
                if (!map.enabled)
                    continue;
                foreach (ActionElementMap binding in map.ElementMapsWithElement(elementIdentifierId))
                {
                    float sign = binding.axisContribution == Pole.Negative ? -1f : 1f;
                    SetAxis(binding.actionId, pressed ? sign : 0f);
                    if (binding.axisContribution == Pole.Positive && pressed)
                        Press(binding.actionId);
                    else if (!pressed)
                        Release(binding.actionId);
                }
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
        /// Ends the frame: this frame's presses stop counting as Down, and the
        /// held buttons age by the frame's time, a long press counting in the next frame.
        /// </summary>
        internal void EndFrame(float unscaledDeltaTime)
        {
            down.Clear();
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
