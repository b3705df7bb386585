/*
 * Forwards player animation events: the end of idle waiting goes to PlayerControllerAnimation, and
 * a flip turns the character only when the UturnHandler allows it and its no-flip timer has run
 * out.
 */
using UnityEngine;

public class PlayerAnimationEventHandler : AnimationEventHandler
{
    public PlayerControllerAnimation playerControllerAnimation;
    public UturnHandler uturn;

    public void EndOfIdleWaiting()
    {
        playerControllerAnimation.EndOfIdleWaiting();
    }

    public void Flip()
    {
        if (uturn && uturn.CanFlipCharacter && uturn.NoCanFlipTime <= 0) uturn.FlipCharacter();
    }
}
