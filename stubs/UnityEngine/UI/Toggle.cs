// Stand-in for the game engine: an on/off UI control raising onValueChanged when its state changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool on;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set => Set(value, true);
        }

        private void Set(bool value, bool notify)
        {
            if (on == value)
            {
                return;
            }
            on = value;
            if (notify)
            {
                onValueChanged.Invoke(on);
            }
        }
    }
}
