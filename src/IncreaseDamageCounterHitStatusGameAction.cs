using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamageCounterHitStatusGameAction : ModifyDamageStatusGameAction
{
    /// <summary>
    /// Supplementary damage to inflict to the defender
    /// </summary>
    [HandlePreviousName("bonusDamage")]
    public HandleFloat bonusDamageHandle = new HandleFloat(10.0f, "bonusDamage", typeof(IncreaseDamageCounterHitStatusGameAction));

    /// <summary>
    /// The bonus applies only while the hit target's state machine is in the "Attack" state.
    /// Targets without a state machine get no bonus.
    /// </summary>
    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        //Declare variables
        Magic.StateMachine.StateMachine hittedStateMachine = null;
        DamageReceiver hittedTarget = statusManager.LastCallingStatus.CurrentContext.hittedTarget;

        //Check what the hit target is doing.
        if (hittedTarget != null && hittedTarget.controller.TryGetSpecificBehavior(out hittedStateMachine) && hittedStateMachine.IsStateActive("Attack"))
        {
            //Assign the bonus damage
            increaseDamage = bonusDamageHandle.GetValue(statusManager.controller);
        }
    }
}
