using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamageFirstStrikeStatusGameAction : ModifyDamageStatusGameAction
{
    /// <summary>
    /// Increase damage if the ennemy hasn't been hit yet
    /// </summary>
    [HandlePreviousName("bonusDamage")]
    public HandleFloat bonusDamageHandle = new HandleFloat(10.0f, "bonusDamage", typeof(IncreaseDamageFirstStrikeStatusGameAction));

    /// <summary>
    /// This uses an exact float comparison with 1, so any healing or damage that leaves the ratio
    /// short of full loses the bonus.
    /// </summary>
    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        //Check the ennemy life to then increase damage if it is full
        DamageReceiver hittedTarget = statusManager.LastCallingStatus.CurrentContext.hittedTarget;

        if (hittedTarget != null && hittedTarget.healthManager != null && hittedTarget.healthManager.LifeRatio == 1f)
        {
            increaseDamage = bonusDamageHandle.GetValue(statusManager.controller);
        }
    }
}
