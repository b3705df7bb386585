using UnityEngine;

namespace Host
{
    /// <summary>
    /// One transition of an animator controller asset (a UI's, the arrival elevator's): once the parameter (trigger or bool) turns
    /// on, the animator goes to the state; after its clip (unscaled time) it goes on to the next
    /// state and sends the clip's end event to the object, as an animation event would.
    /// </summary>
    public class UIStateAnimation : MonoBehaviour
    {
        public Animator animator;
        public string parameter;
        public string state;
        public float length = 0.25f;
        public string nextState = "Idle";
        public string endEvent;
        /// <summary>The clip turns its object off at its end.</summary>
        public bool hidesAtEnd;

        private float timer = -1f;
        private bool wasSet;

        private void Update()
        {
            bool set = animator.GetBool(parameter);
            bool rising = set && !wasSet;
            wasSet = set;
            if (rising)
            {
                animator.ResetTrigger(parameter);
                animator.Play(state);
                timer = 0f;
            }
            else if (timer >= 0f)
            {
                timer += Time.unscaledDeltaTime;
                if (timer >= length)
                {
                    timer = -1f;
                    animator.Play(nextState);
                    if (!string.IsNullOrEmpty(endEvent))
                    {
                        animator.gameObject.SendMessage(endEvent);
                    }
                    if (hidesAtEnd)
                    {
                        animator.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
