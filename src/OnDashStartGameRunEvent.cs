/*
 * Defines a game-run event for a dash start with a default value of 1, plus a creator that builds
 * it from the event value alone and ignores both callers.
 */
using UnityEngine;
using Magic.Gameplay.GameRunEvents;

public class OnDashStartGameRunEvent : GameRunEvent
{
    public OnDashStartGameRunEvent(int value = 1) : base(value) { }
}

public class OnDashStartGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        return new OnDashStartGameRunEvent(eventValue);
    }
}
