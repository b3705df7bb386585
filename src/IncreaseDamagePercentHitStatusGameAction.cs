/*
 * Adds a bonus to the hit that scales with the target's life ratio and maximum life.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamagePercentHitStatusGameAction : ModifyDamageStatusGameAction
{
    [HandlePreviousName("ratioOfHp")]
    public HandleFloat ratioOfHpHandle = new HandleFloat(1.0f, "ratioOfHp", typeof(IncreaseDamagePercentHitStatusGameAction));

    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        ClassicHealthManager hittedHealthManager = null;

        //Check the ennemy life to then increase damage
        DamageReceiver hittedTarget = statusManager.LastCallingStatus.CurrentContext.hittedTarget;

        // The health manager is looked up on the target's controller; without one, nothing
        // changes.
        if (hittedTarget!= null && hittedTarget.controller.TryGetSpecificBehavior(out hittedHealthManager))
        {
            // The handle is divided by 100, so 10 with LifeRatio 0.5 and CurrentMaxLife 200 gives
            // 0.1 × 0.5 × 200 = 10.
            increaseDamage = (ratioOfHpHandle.GetValue(statusManager.controller) / 100f) * hittedHealthManager.LifeRatio * hittedHealthManager.CurrentMaxLife;
        }
    }
}
