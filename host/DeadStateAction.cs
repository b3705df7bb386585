using Magic.StateMachine;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// An enemy prefab's death action: the dying controller's state machine goes to its dead state,
    /// and once its death clip has played the enemy is gone (switched off).
    /// </summary>
    public class DeadStateAction : GameAction
    {
        public float deathClipLength = 1f;

        public override void Action(MonoBehaviour actionCaller)
        {
            MagicCustomController controller = GetController(actionCaller);
            controller.GetSpecificBehaviorOrNull<StateMachine>()?.TransitionTo("Dead", null, true);
            Magic.Helpers.MagicUtility.RunAfter(() =>
            {
                if (controller)
                {
                    controller.gameObject.SetActive(false);
                }
            }, deathClipLength);
        }
    }
}
