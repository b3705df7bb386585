using UnityEngine;

namespace Magic.Gameplay.GameRunEvents.Actions
{
    /// <summary>
    /// Builds an event with its creator from the caller and sends it; nothing is sent when the
    /// creator cannot build it from this caller.
    /// </summary>
    public class SendGameRunEventAction : GameAction
    {
        public GameRunEventCreator creator;
        public int eventValue = 1;

        public override void Action(MonoBehaviour actionCaller)
        {
            Action(actionCaller, null);
        }

        public override void Action(MonoBehaviour actionCaller, Object context)
        {
            GameRunEvent evt = creator != null ? creator.CreateGameRunEvent(eventValue, actionCaller, context as MonoBehaviour) : null;
            if (evt != null)
                GameRunManager.singleton?.SendGameRunEvent(evt);
        }
    }
}
