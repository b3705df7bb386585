using UnityEngine;

namespace Host
{
    /// <summary>
    /// The player's idle-waiting clip, as its animator controller holds it: it plays while the
    /// animator's idle type is waiting, and at its end sends the clip's EndOfIdleWaiting event to
    /// the renderer, as an animation event would.
    /// </summary>
    public class IdleWaitingAnimation : MonoBehaviour
    {
        public Animator animator;
        public float length = 2f;

        private static readonly int idleType = Animator.StringToHash("idleType");
        private float timer;

        private void Update()
        {
            if (animator.GetInteger(idleType) != IdleType.waiting)
            {
                timer = 0f;
                return;
            }
            timer += Time.deltaTime;
            if (timer >= length)
            {
                timer = 0f;
                animator.gameObject.SendMessage(nameof(PlayerAnimationEventHandler.EndOfIdleWaiting));
            }
        }
    }
}
