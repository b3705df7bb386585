// Stand-in for the game engine: a horizontal UI slider whose value stays within 0..1 (its default bounds), steps a tenth on a left or right move and raises onValueChanged.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private const float StepSize = 0.1f;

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

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsInteractable() || (eventData.moveDir != MoveDirection.Left && eventData.moveDir != MoveDirection.Right))
            {
                base.OnMove(eventData);
                return;
            }
            value += eventData.moveDir == MoveDirection.Left ? -StepSize : StepSize;
        }
    }
}
