/*
 * Handles ground-enemy animation events: it turns the character when the UturnHandler allows it,
 * and at attack end clears the detector's pending transition flag and signals that all targets are
 * lost.
 */
using UnityEngine;

public class EnemyAnimationEventHandler : AnimationEventHandler
{
    public CheapControllerAnimation playerControllerAnimation;
    public UturnHandler uturn;
    public PlayerDetectorBehavior playerDetector;

    public void Flip()
    {
        if (uturn && uturn.CanFlipCharacter && uturn.NoCanFlipTime <= 0) uturn.FlipCharacter();
    }

    public void AttackEnd()
    {
        // Clearing the flag first means a later AttackEnd does nothing until the flag is set
        // again.
        if(playerDetector != null && playerDetector.allData.CurrentData.mustTransiTo)
        {
            playerDetector.allData.CurrentData.mustTransiTo = false;
            playerDetector.CallOnlooseAllTargetFromAttackEnd();
        }
    }
}
