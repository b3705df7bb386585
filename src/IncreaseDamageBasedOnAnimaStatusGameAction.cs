using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

/*
 * The higher the number of anima the bigger the amount of damage
 */

public class IncreaseDamageBasedOnAnimaStatusGameAction : ModifyDamageStatusGameAction
{
    /// <summary>
    /// The old serialized name is kept so that existing assets still load into the handle.
    /// </summary>
    [HandlePreviousName("ratio")]
    public HandleFloat ratioHandle = new HandleFloat(1.0f, "ratioHandle", typeof(IncreaseDamageBasedOnAnimaStatusGameAction));

    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        //Retrieve number of anima being carried
        AnimaManager animaManager = null;
        if (statusManager.controller.TryGetSpecificBehavior(out animaManager))
        {
            // Normal and rare anima count equally. For example, a ratio of 2 with 3 anima and 1
            // rare anima gives 8 extra damage.
            increaseDamage = ratioHandle.GetValue(statusManager.controller) * (animaManager.AnimaCount + animaManager.RareAnimaCount);
        }
    }
}
