using UnityEngine;

namespace Host
{
    /// <summary>
    /// A menu's open or close action: the first player's state machine goes to the state of the tag
    /// ("Wait" holds the player while the menu reads the gameplay moves, "NormalMovement" gives it back).
    /// </summary>
    public class PlayerStateAction : GameAction
    {
        public string stateTag = "Wait";

        /// <summary>A menu's action that takes the first player to the state of the tag.</summary>
        public static PlayerStateAction To(string stateTag)
        {
            PlayerStateAction action = CreateInstance<PlayerStateAction>();
            action.stateTag = stateTag;
            return action;
        }

        public override void Action(MonoBehaviour actionCaller)
        {
            PlayerSpawner.GetFirstPlayer().Statemachine.TransitionTo(stateTag, null, false);
        }
    }
}
