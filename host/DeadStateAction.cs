using Magic.StateMachine;
using UnityEngine;

namespace Host
{
    /// <summary>An enemy prefab's death action: the dying controller's state machine goes to its dead state.</summary>
    public class DeadStateAction : GameAction
    {
        public override void Action(MonoBehaviour actionCaller)
        {
            GetController(actionCaller).GetSpecificBehaviorOrNull<StateMachine>()?.TransitionTo("Dead", null, true);
        }
    }
}
