// Stand-in for the game engine: an on/off UI control raising onValueChanged when its state changes, one of a toggle group's.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool on;
        private ToggleGroup toggleGroup;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set => Set(value, true);
        }

        /// <summary>The group the toggle is in: turned on, it turns the group's others off; the group's one on stays on unless the group allows all off.</summary>
        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                toggleGroup?.UnregisterToggle(this);
                toggleGroup = value;
                toggleGroup?.RegisterToggle(this);
                if (toggleGroup != null && on)
                {
                    toggleGroup.NotifyToggleOn(this);
                }
            }
        }

        private void Set(bool value, bool notify)
        {
            if (on == value)
            {
                return;
            }
            on = value;
            if (toggleGroup != null && (on || (!toggleGroup.AnyTogglesOn() && !toggleGroup.allowSwitchOff)))
            {
                on = true;
                toggleGroup.NotifyToggleOn(this);
            }
            if (notify)
            {
                onValueChanged.Invoke(on);
            }
        }
    }
}
