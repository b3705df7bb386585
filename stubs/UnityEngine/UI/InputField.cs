// Stand-in for the game engine: a text field raising onValueChanged when its text changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string value = "";

        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get => value;
            set
            {
                string changed = value ?? "";
                if (this.value == changed)
                {
                    return;
                }
                this.value = changed;
                onValueChanged.Invoke(changed);
            }
        }
    }
}
