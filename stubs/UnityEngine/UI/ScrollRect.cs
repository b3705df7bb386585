// Stand-in for the game engine: a scroll view; the scroll position is kept within 0..1 and nothing drifts.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        private Vector2 position = Vector2.one;

        public RectTransform content;
        public RectTransform viewport;

        public Vector2 velocity { get; set; }

        public Vector2 normalizedPosition
        {
            get => position;
            set => position = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
        }

        public float verticalNormalizedPosition
        {
            get => position.y;
            set => normalizedPosition = new Vector2(position.x, value);
        }
    }
}
