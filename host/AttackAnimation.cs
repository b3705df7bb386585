using UnityEngine;

namespace Host
{
    /// <summary>
    /// One attack state of an animator, as the animator controller asset holds it: while its clip
    /// plays, the keyed objects (attack colliders) are on between activeFrom and activeTo
    /// (normalized time); at the clip's end it sends its end event to the animator's object and
    /// goes back to the idle state. With a fight component, the state is left as soon as that
    /// fight's attack ends (stopped, or its controller dead).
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
        public FightComponent fight;

        private void Update()
        {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            bool playing = info.IsName(stateName);
            if (playing && fight != null && !fight.IsInAtk)
            {
                animator.Play(idleState);
                playing = false;
            }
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
