/*
 * Handles flying-enemy animation events: it pauses and resumes FlyAroundPlayerHandler movement,
 * turns the character when allowed, and signals target loss at attack end.
 */
using UnityEngine;

public class FlyingEnemiesAnimationEventHandler : AnimationEventHandler
{
    public FlyAroundPlayerHandler flyAround;
    public UturnHandler uturn;
    public PlayerDetectorBehavior playerDetector;

    public void StopMove()
    {
        flyAround.canMove = false;
    }

    public void CanMove()
    {
        flyAround.canMove = true;
    }

    public void Flip()
    {
        if (uturn && uturn.CanFlipCharacter && uturn.NoCanFlipTime <= 0) uturn.FlipCharacter();
    }

    public void AttackEnd()
    {
        // The mustTransiTo flag is left as it is, so each AttackEnd signals again while it stays
        // set.
        if (playerDetector.allData.CurrentData.mustTransiTo)
        {
            playerDetector.CallOnlooseAllTargetFromAttackEnd();
        }
    }
}
