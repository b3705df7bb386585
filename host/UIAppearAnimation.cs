using UnityEngine;

namespace Host
{
    /// <summary>
    /// The default state of an animator controller asset: each time its object is enabled the
    /// animator plays it from the start, and at the clip's end (unscaled time) the clip's event is
    /// sent to the object, as an animation event would.
    /// </summary>
    public class UIAppearAnimation : MonoBehaviour
    {
        public Animator animator;
        public string state = "Appear";
        public float length = 0.25f;
        public string endEvent;

        private float timer = -1f;

        private void OnEnable()
        {
            animator.Play(state, 0, 0f);
            timer = 0f;
        }

        private void Update()
        {
            if (timer < 0f)
            {
                return;
            }
            timer += Time.unscaledDeltaTime;
            if (timer >= length)
            {
                timer = -1f;
                animator.gameObject.SendMessage(endEvent);
            }
        }
    }
}
