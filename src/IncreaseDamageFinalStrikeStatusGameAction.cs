using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamageFinalStrikeStatusGameAction : ModifyDamageStatusGameAction
{
    /// <summary>
    /// Threshold of percent of life (between 0f, max1f) to trigger the bonus damage
    /// </summary>
    [HandlePreviousName("threshold")]
    public HandleFloat thresholdHandle = new HandleFloat(0.2f, "threshold", typeof(IncreaseDamageFinalStrikeStatusGameAction));

    /// <summary>
    /// Supplementary damage to inflict to the defender
    /// </summary>
    [HandlePreviousName("bonusDamage")]
    public HandleFloat bonusDamageHandle = new HandleFloat(10.0f, "bonusDamage", typeof(IncreaseDamageFinalStrikeStatusGameAction));

    /// <summary>
    /// LifeRatio is compared inclusively. With the default threshold of 0.2, a target at exactly
    /// 20% life gets the bonus.
    /// </summary>
    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        //Check the ennemy life to then increase damage if its bellow the threshold
        DamageReceiver hittedTarget = statusManager.LastCallingStatus.CurrentContext.hittedTarget;

        if (hittedTarget != null && hittedTarget.healthManager != null && hittedTarget.healthManager.LifeRatio <= thresholdHandle.GetValue(statusManager.controller))
        {
            increaseDamage = bonusDamageHandle.GetValue(statusManager.controller);
        }
    }
}
