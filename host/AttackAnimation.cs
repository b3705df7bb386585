using UnityEngine;

namespace Host
{
    /// <summary>
    /// One attack state of an animator, as the animator controller asset holds it: while its clip
    /// plays, the keyed objects (attack colliders) are on between activeFrom and activeTo
    /// (normalized time); at the clip's end it sends its end event to the animator's object and
    /// goes back to the idle state.
    /// </summary>
    public class AttackAnimation : MonoBehaviour
    {
        public Animator animator;
        public string stateName;
        public string idleState = "Idle";
        public GameObject[] keyedObjects = new GameObject[0];
        public float activeFrom;
        public float activeTo = 1f;
        public string endEvent;

        private void Update()
        {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            bool playing = info.IsName(stateName);
            bool on = playing && info.normalizedTime >= activeFrom && info.normalizedTime < activeTo;
            foreach (GameObject keyed in keyedObjects)
            {
                if (keyed.activeSelf != on)
                {
                    keyed.SetActive(on);
                }
            }
            if (playing && info.normalizedTime >= 1f)
            {
                animator.Play(idleState);
                if (!string.IsNullOrEmpty(endEvent))
                {
                    animator.gameObject.SendMessage(endEvent);
                }
            }
        }
    }
}
