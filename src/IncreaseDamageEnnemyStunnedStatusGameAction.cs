using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamageEnnemyStunnedStatusGameAction : ModifyDamageStatusGameAction
{
    [HandlePreviousName("bonusRatio")]
    public HandleFloat bonusRatioHandle = new HandleFloat(1.0f, "bonusRatio", typeof(IncreaseDamageEnnemyStunnedStatusGameAction));

    /// <summary>
    /// This is a ratio bonus, granted only when the hit target has a stun handler that reports
    /// IsStun.
    /// </summary>
    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        //Declare variables
        StunHandler hittedTargetStunHandler = null;
        DamageReceiver hittedTarget = statusManager.LastCallingStatus.CurrentContext.hittedTarget;

        //Check if target has stun handler :
        if (hittedTarget != null &&  hittedTarget.controller.TryGetSpecificBehavior(out hittedTargetStunHandler) &&  hittedTargetStunHandler.IsStun)
        {
            //Assign the bonus ratio amount. No further information is needed, as this action only trigger one time and the multiplicator is the one from what represent the informations.
            increaseRatio = bonusRatioHandle.GetValue(statusManager.controller);
        }
    }
}
