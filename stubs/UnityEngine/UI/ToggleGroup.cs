// Stand-in for the game engine: a group of toggles of which one at most is on; unless it allows all off, the one on stays on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        private List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff;

        internal void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
            {
                toggles.Add(toggle);
            }
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            toggles.Remove(toggle);
        }

        /// <summary>The toggle turned on: the group's others go off.</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return toggles.Exists(t => t.isOn);
        }
    }
}
