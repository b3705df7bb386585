using UnityEngine;

namespace Host
{
    /// <summary>
    /// A clip that the script plays by name (Animator.Play) with two animation events: the middle
    /// event half way through the clip (unscaled time), the end event at its end.
    /// </summary>
    public class UIPlayedAnimation : MonoBehaviour
    {
        public Animator animator;
        public string state;
        public float length = 0.5f;
        public string middleEvent;
        public string endEvent;

        private float timer = -1f;

        private void Update()
        {
            bool playing = animator.GetCurrentAnimatorStateInfo(0).IsName(state);
            if (!playing)
            {
                timer = -1f;
                return;
            }
            if (timer < 0f)
            {
                timer = 0f;
                return;
            }
            float before = timer;
            timer += Time.unscaledDeltaTime;
            if (before < length / 2f && timer >= length / 2f)
            {
                animator.gameObject.SendMessage(middleEvent);
            }
            if (timer >= length)
            {
                animator.Play("Idle");
                animator.gameObject.SendMessage(endEvent);
            }
        }
    }
}
