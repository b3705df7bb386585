/*
 * Grants a flat damage bonus while the status owner's own life ratio is at or below a threshold.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamageWhenLowLifeStatusGameAction : ModifyDamageStatusGameAction
{
    [HandlePreviousName("threshold")]
    public HandleFloat thresholdHandle = new HandleFloat(0.2f, "threshold", typeof(IncreaseDamageWhenLowLifeStatusGameAction));

    public float bonusDmgWhenLowLife = 20;
    [HandlePreviousName("bonusDmgWhenLowLife")]
    public HandleFloat bonusDmgWhenLowLifeHandle = new HandleFloat(2.0f, "bonusDmgWhenLowLife", typeof(IncreaseDamageWhenLowLifeStatusGameAction));

    /// <summary>
    /// With the default handles, a life ratio of 0.2 or less yields a bonus of 2, and 0.21 changes
    /// nothing.
    /// </summary>
    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        //Check if player health is lower than the threshold :
        ClassicHealthManager healthManager = null;

        // Both handles are evaluated against the health manager's controller, which is found on
        // the status owner.
        if (statusManager.controller.TryGetSpecificBehavior(out healthManager))
        {
            //check against the threshold's value
            if (healthManager.LifeRatio <= thresholdHandle.GetValue(healthManager.controller))
            {
                //Assign the bonus damage
                increaseDamage = bonusDmgWhenLowLifeHandle.GetValue(healthManager.controller);
            }
        }
    }
}
