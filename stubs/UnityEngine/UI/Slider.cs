// Stand-in for the game engine: a UI slider whose value stays within its bounds and raises onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float minimum;
        private float maximum = 1f;
        private bool whole;
        private float current;

        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get => minimum;
            set
            {
                minimum = value;
                Set(current, true);
            }
        }

        public float maxValue
        {
            get => maximum;
            set
            {
                maximum = value;
                Set(current, true);
            }
        }

        public bool wholeNumbers
        {
            get => whole;
            set
            {
                whole = value;
                Set(current, true);
            }
        }

        public float value
        {
            get => current;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            float clamped = Mathf.Clamp(input, Mathf.Min(minimum, maximum), Mathf.Max(minimum, maximum));
            if (whole)
            {
                clamped = Mathf.Round(clamped);
            }
            if (current == clamped)
            {
                return;
            }
            current = clamped;
            if (notify)
            {
                onValueChanged.Invoke(current);
            }
        }
    }
}
