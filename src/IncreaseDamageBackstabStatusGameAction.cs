/*
 * Adds a flat backstab bonus when the status owner and the hit target report the same sprite
 * direction.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamageBackstabStatusGameAction : ModifyDamageStatusGameAction
{
    public HandleFloat backStabAmountHandle = new HandleFloat(0f, "BackStab", typeof(IncreaseDamageBackstabStatusGameAction));//Backstab damage to add.

    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        // Any missing link from the manager to the hit target leaves both outputs unchanged.
        if (statusManager == null || statusManager.LastCallingStatus == null || statusManager.LastCallingStatus.CurrentContext == null
            || statusManager.LastCallingStatus.CurrentContext.hittedTarget == null)
            return;
        
        UturnHandler senderUturn = null;
        UturnHandler receiverUturn = null;

        statusManager.controller.TryGetSpecificBehavior(out senderUturn);
        statusManager.LastCallingStatus.CurrentContext.hittedTarget.controller.TryGetSpecificBehavior(out receiverUturn);

        // If either side lacks a UturnHandler there is no direction to compare, so no bonus is
        // given.
        if (senderUturn == null || receiverUturn == null)
            return;

        // A handle value of 0 or less gives no bonus, and the handle is read again when the bonus
        // is assigned.
        if (backStabAmountHandle.GetValue(statusManager.controller) > 0 && senderUturn.GetSpriteDirection() == receiverUturn.GetSpriteDirection())
        {
            increaseDamage = backStabAmountHandle.GetValue(statusManager.controller);
        }
    }
}
