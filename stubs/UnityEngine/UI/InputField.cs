// Stand-in for the game engine: a text field showing its text in its text component and raising onValueChanged when the text changes.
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

        public Text textComponent;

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
                if (textComponent != null)
                {
                    textComponent.text = changed;
                }
                onValueChanged.Invoke(changed);
            }
        }
    }
}
