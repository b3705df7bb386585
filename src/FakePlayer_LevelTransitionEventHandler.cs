/*
 * Relays an animation event by calling the level transition's fake-player animation-end handler.
 */
using UnityEngine;

public class FakePlayer_LevelTransitionEventHandler : AnimationEventHandler
{
    public LevelTransitionBehaviour levelTransition;

    public void SpawnRealPlayer()
    {
        levelTransition.OnFakePlayerAnimationEnd();
    }
}
