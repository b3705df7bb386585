/*
 * Creator that wraps the event value in a new ActivateLeverGameRunEvent, ignoring both the action
 * caller and the giver.
 */
using Magic.Gameplay.GameRunEvents;
using UnityEngine;

public class ActivateLeverGameRunEventCreator : GameRunEventCreator
{
    // ------------------------------------------

    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        return new ActivateLeverGameRunEvent(eventValue);
    }
}
