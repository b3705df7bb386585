/*
 * Changes a character's speed for as long as it stays inside the zone. On enter it adds the zone's
 * speedModifier to GlobalMoveMultiplier, and on exit it subtracts the same amount. With the
 * default 0.5, a multiplier of 1 becomes 1.5 and then returns to 1. Characters without a
 * BaseControllerMovement are ignored.
 */
using Magic;
using UnityEngine;

/// <summary>
/// Effect zone trigger that alter character's move speed
/// </summary>
public class MovementEffectZoneTrigger : BaseEffectZoneTrigger
{
    protected override void ApplyOnControllerEnter(MagicCustomController targetController)
    {
        BaseControllerMovement targetMovement = null;
        if (targetController.TryGetSpecificBehavior(out targetMovement))
        {
            var data = allData.CurrentData as MovementEffectZoneTriggerData;

            targetMovement.GlobalMoveMultiplier += data.speedModifier;
        }
    }

    protected override void ApplyOnControllerExit(MagicCustomController targetController)
    {
        BaseControllerMovement targetMovement = null;
        if (targetController.TryGetSpecificBehavior(out targetMovement))
        {
            var data = allData.CurrentData as MovementEffectZoneTriggerData;

            // This undoes the enter step only if CurrentData holds the same modifier now as it did
            // on enter.
            targetMovement.GlobalMoveMultiplier -= data.speedModifier;
        }
    }
}
