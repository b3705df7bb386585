// Stand-in for the game engine: a UI slider whose value stays within 0..1 (its default bounds) and raises onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float current;

        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get => current;
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (current != clamped)
                {
                    current = clamped;
                    onValueChanged.Invoke(current);
                }
            }
        }
    }
}
